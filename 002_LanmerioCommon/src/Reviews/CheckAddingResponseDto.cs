/*
 * Outer reply of the add-check call; the status sits under data.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Reviews;

public class CheckAddingResponseDto
{
  [JsonProperty("data")]
  public CheckAddingDataDto Data { get; set; }
}
