/*
 * The currently chosen shop, the default shop and the current receive method, read from "shop",
 * "defaultShop" and "currentDeliveryMethod".
 */
#nullable enable

#region

using Lanmerio.Common.Ecom.AddressStoreSelection;
using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CurrentShopResponse {

        [JsonProperty("currentDeliveryMethod")]
        public ReceivingMethod? CurrentReceiveMethod { get; set; }

        [JsonProperty("shop")]
        public ShopDto? Current { get; set; }

        [JsonProperty("defaultShop")]
        public ShopDto? Default { get; set; }

    }

}
