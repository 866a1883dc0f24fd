/*
 * Holds the add-check status, parsed from its enum name by StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.Reviews;

public class CheckAddingDataDto
{
  [JsonProperty("result")]
  [JsonConverter(typeof(StringEnumConverter))]
  public CheckAddingStatus? Result { get; set; }
}
