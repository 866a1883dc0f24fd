/*
 * Body of the search event: the search term, the page and the found product ids.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Analytics.Digenetica.DTO;

internal class SearchDTO : BaseEventDTO
{
    [JsonProperty("searchTerm")]
    public string Query { get; set; }
    
    [JsonProperty("pageNumber")]
    public string Page { get; set; }
    
    [JsonProperty("pageProducts")]
    public List<string> ProductIds { get; set; }
}
