/*
 * Payment part of a checkout commit: the chosen payment method, plus the return URL and failure
 * URL sent with it.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutPayment {

        [JsonProperty("returnUrl")]
        public string? ReturnUrl { get; set; }

        [JsonProperty("failureUrl")]
        public string? FailureUrl { get; set; }

        [JsonProperty("paymentMethod")]
        public string? PaymentMethod { get; set; }

    }

}
