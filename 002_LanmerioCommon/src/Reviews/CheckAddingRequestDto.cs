/*
 * Check-adding request body: numeric gima_id plus channel, written as its enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.Reviews;

public class CheckAddingRequestDto
{
  [JsonProperty("gima_id")]
  public int? GimaId { get; set; }

  [JsonProperty("channel")]
  [JsonConverter(typeof(StringEnumConverter))]
  public Channel? Channel { get; set; }
}
