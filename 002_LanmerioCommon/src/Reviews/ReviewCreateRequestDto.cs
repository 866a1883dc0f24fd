/*
 * Body of the review-creation request built in SendReview: product gima ID, channel as its enum
 * name, rating, comment text, uploaded image IDs and the agreement time as a UTC string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.Reviews;

public class ReviewCreateRequestDto
{
  [JsonProperty("gima_id")]
  public int? GimaId { get; set; }

  [JsonProperty("channel")]
  [JsonConverter(typeof(StringEnumConverter))]
  public Channel? Channel { get; set; }

  [JsonProperty("rate")]
  public int? Rate { get; set; }

  [JsonProperty("review")]
  public string Review { get; set; }

  [JsonProperty("images")]
  public IEnumerable<int> Images { get; set; }

  [JsonProperty("agreement_time")]
  public string AgreementTime { get; set; }
}
