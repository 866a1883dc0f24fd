/*
 * Checkout state returned by the server: address and method lists, a price summary, the available
 * payments, and error, message and link text.
 */
#nullable enable

#region

using Newtonsoft.Json;
using System.Collections.Generic;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutDto {

        [JsonProperty("lists")]
        public CheckoutDataDto? Data { get; set; }

        [JsonProperty("summary")]
        public CheckoutSummary? Summary { get; set; }

        /// <summary>
        /// Has no JsonProperty, so Newtonsoft.Json matches it by the property name
        /// AvailablePayments.
        /// </summary>
        public Dictionary<string, PaymentMethodDto>? AvailablePayments { get; set; }

        [JsonProperty("errors")]
        public string? Errors { get; set; }

        [JsonProperty("message")]
        public string? Message { get; set; }

        [JsonProperty("link")]
        public string? Link { get; set; }

    }

}
