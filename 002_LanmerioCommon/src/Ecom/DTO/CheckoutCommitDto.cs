/*
 * Request body that commits a checkout. It combines who receives the order, how it is received and
 * how it is paid.
 */
#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutCommitDto {

        [JsonProperty("recipient")]
        public CheckoutRecipient? Recipient { get; set; }

        [JsonProperty("receive")]
        public CheckoutReceive? Receive { get; set; }

        [JsonProperty("payment")]
        public CheckoutPayment? Payment { get; set; }

    }

}
