/*
 * Describes one sort option: a display name plus the field and direction it sorts by.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class ProductSortTypeDto
    {
        /// <summary>
        /// Serial is a plain int, so an absent key leaves it at 0.
        /// </summary>
        [JsonProperty("serial")]
        public int Serial { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("field")]
        public string Field { get; set; } = string.Empty;

        [JsonProperty("direction")]
        public string Direction { get; set; } = string.Empty;

    }
}
