/*
 * Body of the category listing event: the page number, the category and the ids of the products on
 * that page.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Analytics.Digenetica.DTO;

internal class CategoryDTO : BaseEventDTO
{
    [JsonProperty("pageNumber")]
    public string Page { get; set; }
    
    /// <summary>
    /// Holds one entry per listed product, with empty strings for missing ids.
    /// </summary>
    [JsonProperty("pageProducts")]
    public List<string> ProductIds { get; set; }
    
    [JsonProperty("categoryId")]
    public string CategoryId { get; set; }
    
    [JsonProperty("breadcrumbs")]
    public List<string> Breadcrumbs { get; set; }
    
}
