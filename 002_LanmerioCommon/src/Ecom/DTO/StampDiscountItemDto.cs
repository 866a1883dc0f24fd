/*
 * An item offered for stamps: name, image URL, and discounted and full prices as decimals, so
 * decimal fractions stay exact.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class StampDiscountItemDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("discountPrice")]
        public decimal DiscountPrice { get; set; }

        [JsonProperty("fullPrice")]
        public decimal FullPrice { get; set; }

        [JsonProperty("imageUrl")]
        public string ImageUrl { get; set; }
    }
}
