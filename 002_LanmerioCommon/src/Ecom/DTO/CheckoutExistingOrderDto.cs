/*
 * Data from an earlier order that checkout reuses: a flag read from "changed" that marks a cart
 * change, plus the saved recipient and receive details.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutExistingOrderDto {

        [JsonProperty("changed")]
        public bool CartChanged { get; set; }

        [JsonProperty("recipient", Required = Required.Default)]
        public CheckoutRecipient? Recipient { get; set; }

        [JsonProperty("receive", Required = Required.Default)]
        public CheckoutReceive? Receive { get; set; }

    }

}
