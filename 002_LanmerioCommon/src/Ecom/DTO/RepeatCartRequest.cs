using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Body of the repeat-order request: the store the order's products are put into the cart of.
    /// </summary>
    public class RepeatCartRequest
    {
        public RepeatCartRequest(string merchantId)
        {
            MerchantId = merchantId;
        }

        [JsonProperty("merchantId")]
        public string MerchantId { get; set; }
    }
}
