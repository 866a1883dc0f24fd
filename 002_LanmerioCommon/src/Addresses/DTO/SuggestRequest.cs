using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Addresses.DTO;

/// <summary>
/// Typed address text, limited to the given regions (FIAS ids).
/// </summary>
public class SuggestRequest
{
    [JsonProperty("query")] public string Query { get; set; } = string.Empty;

    [JsonProperty("region_fias_ids")] public List<string> RegionFiasIds { get; set; } = new();

    [JsonProperty("count")] public int Count { get; set; }
}
