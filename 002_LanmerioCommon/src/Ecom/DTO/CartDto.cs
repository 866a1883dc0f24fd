/*
 * Whole-cart response holding the summary, available items, unavailable items and minimum-cart
 * data. Json.NET throws if any of the four keys is missing or null.
 * CartItemDtoMapper.ToProductModel checks unavailable items less strictly when its forUnavailable
 * flag is set.
 */
using System.Collections.Generic;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Extensions;
using Newtonsoft.Json;
using CS = Lanmerio.Common.Ecom.Cart;

namespace Lanmerio.Common.Ecom.DTO
{
    public class CartDto
    {
        [JsonProperty("summary", Required = Required.Always)]
        public Summary Summary { get; set; }

        [JsonProperty("items", Required = Required.Always)]
        public List<CartItemDto> Items { get; set; }

        [JsonProperty("itemsUnavailable", Required = Required.Always)]
        public List<CartItemDto> ItemsUnavailable { get; set; }

        [JsonProperty("minCart", Required = Required.Always)]
        public MinCart MinCart { get; set; }
    }
}
