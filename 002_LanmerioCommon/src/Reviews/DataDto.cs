/*
 * Payload under data in the upload reply: IDs of stored images.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Reviews;

public class DataDto
{
  [JsonProperty("images")]
  public IEnumerable<int> Images { get; set; }
}
