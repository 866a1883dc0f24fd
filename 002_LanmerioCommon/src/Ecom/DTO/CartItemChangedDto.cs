/*
 * Response to a cart item change: the updated minimum-cart data and the list of changes, both
 * required and non-null.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class CartItemChangedDto
    {
        [JsonProperty("basket", Required = Required.Always)]
        public MinCart Basket { get; set; }

        [JsonProperty("changed", Required = Required.Always)]
        public Changed[] Changed { get; set; }
    }
}
