using System.Collections.Generic;
using Lanmerio.Common.Ecom.DTO;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Search.DTO;

/// <summary>
/// Search answer: the products found grouped by category, the filters of the result and the
/// selection and sort they were found with.
/// </summary>
public class SearchResultDTO
{
    [JsonProperty("items")]
    public List<CategoryWithProductDto> Items { get; set; }

    [JsonProperty("filters")]
    public List<SearchResultFilterDTO> Filters { get; set; }

    [JsonProperty("selectedFilters")]
    public Dictionary<string, object> SelectedFilters { get; set; }

    [JsonProperty("sort")]
    public string Sort { get; set; }

    [JsonProperty("count")]
    public int Count { get; set; }
}
