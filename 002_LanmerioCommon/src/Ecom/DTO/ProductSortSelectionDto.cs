/*
 * Holds a chosen sort order as a field and direction pair, both defaulting to empty strings.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class ProductSortSelectionDto
    {
        [JsonProperty("order_field")]
        public string Field { get; set; } = string.Empty;

        [JsonProperty("order_direction")]
        public string Direction { get; set; } = string.Empty;

    }
}
