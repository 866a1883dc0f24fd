using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Search.DTO;

/// <summary>
/// Body of a product search: the selected filters keyed by filter code and the sort value.
/// </summary>
public class SearchRequestDTO
{
    [JsonProperty("filters")]
    public Dictionary<string, object> Filters { get; set; }

    [JsonProperty("sort")]
    public string Sort { get; set; }
}
