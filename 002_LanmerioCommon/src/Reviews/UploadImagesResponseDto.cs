/*
 * Upload reply; SendPhotos reads image IDs from Data.Images, tolerating nulls.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Reviews;

public class UploadImagesResponseDto
{
  [JsonProperty("data")]
  public DataDto Data { get; set; }
}
