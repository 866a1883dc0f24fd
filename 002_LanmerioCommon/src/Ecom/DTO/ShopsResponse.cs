/*
 * Shops list wrapper; it starts empty, so an absent key gives no null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class ShopsResponse
    {
        [JsonProperty("shops")]
        public List<ShopDto> Shops { get; set; } = new List<ShopDto>();
    }
}
