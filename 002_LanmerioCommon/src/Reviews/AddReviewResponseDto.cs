/*
 * Reply body shared by both review-submission calls, holding a message and a review ID.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Reviews;

public class AddReviewResponseDto
{
  [JsonProperty("Message")]
  public string Message { get; set; }

  [JsonProperty("ReviewID")]
  public string ReviewId { get; set; }
}
