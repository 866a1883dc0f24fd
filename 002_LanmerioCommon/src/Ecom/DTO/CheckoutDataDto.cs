/*
 * Lists returned for checkout: data from an earlier order, saved user addresses, the available
 * receive methods and error entries, each optional.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutDataDto {

        /// <summary>
        /// Read from the JSON key "oldBasket" and left null when that key is absent.
        /// </summary>
        [JsonProperty("oldBasket", Required = Required.Default)]
        public CheckoutExistingOrderDto? ExistingOrder { get; set; }

        [JsonProperty("userAddresses")]
        public UserAddress[]? UserAddresses { get; set; }

        [JsonProperty("receiveMethods")]
        public CheckoutReceiveMethod[]? ReceiveMethods { get; set; }
        
        [JsonProperty("sbermarket_errors")]
        public SbermarketErrorDto[]? SbermarketErrors { get; set; }

    }

}
