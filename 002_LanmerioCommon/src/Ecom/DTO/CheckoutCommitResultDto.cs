/*
 * Result of committing a checkout. It adds a payment URL and the created order ids, read from
 * "orderId" as an array, to the inherited response fields.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutCommitResultDto : BaseCheckoutResponseDto {

        [JsonProperty("paymentUrl")]
        public string? PaymentUrl { get; set; }
        
        [JsonProperty("orderId")]
        public string[]? OrderIds { get; set; }

    }

}
