/*
 * Request body that nests the checkout receive parameters under a single "receive" key.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutDataRequest {

        public CheckoutDataRequest(int methodId, string? promocode, bool useStampDiscount) {
            Recieve = new CheckoutDataRequestContent(methodId, promocode, useStampDiscount);
        }

        /// <summary>
        /// The constructor always sets this. Required.Always makes Newtonsoft.Json throw if it is
        /// null during serialization.
        /// </summary>
        [JsonProperty("receive", Required = Required.Always)]
        public CheckoutDataRequestContent? Recieve { get; set; }

    }

}
