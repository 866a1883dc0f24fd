/*
 * Body of the product view event, filled either from a loaded product or from just an id and a
 * name.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Analytics.Digenetica.DTO;

internal class ProductDetailsDTO: BaseEventDTO
{
    /// <summary>
    /// Set to false when the product has no stock record.
    /// </summary>
    [JsonProperty("availability")]
    public bool Availability { get; set; }
    
    [JsonProperty("productId")]
    public string ProductId { get; set; }
    
    [JsonProperty("productName")]
    public string ProductName { get; set; }
    
    [JsonProperty("breadcrumbs")]
    public List<string> Breadcrumbs { get; set; }
}
