/*
 * Carries a review in the shape the external reviews service reads; Newtonsoft.Json writes each
 * property under the name in its JsonProperty attribute, so a C# property can be renamed without
 * changing the payload.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Reviews;

/// <summary>
/// A review as the external reviews service takes it.
/// </summary>
public class AddReviewRequestDto
{
  [JsonProperty("token")]
  public string Token { get; set; }

  [JsonProperty("author_name")]
  public string AuthorName { get; set; }

  [JsonProperty("author_email")]
  public string AuthorEmail { get; set; }

  [JsonProperty("review_text")]
  public string ReviewText { get; set; }

  [JsonProperty("pros")]
  public string Pros { get; set; }

  [JsonProperty("cons")]
  public string Cons { get; set; }

  /// <summary>
  /// Rate is a plain int, so an unset rating goes out as 0.
  /// </summary>
  [JsonProperty("rate")]
  public int Rate { get; set; }

  [JsonProperty("date")]
  public string Date { get; set; }

  [JsonProperty("recommends")]
  public bool? Recommends { get; set; }

  [JsonProperty("product_name")]
  public string ProductName { get; set; }

  [JsonProperty("product_url")]
  public string ProductUrl { get; set; }
}
