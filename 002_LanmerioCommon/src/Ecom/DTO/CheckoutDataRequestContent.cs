/*
 * Parameters for requesting checkout data: the receive method id, an optional promo code and
 * whether the stamp discount applies.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutDataRequestContent {

        public CheckoutDataRequestContent(int methodId, string? promocode, bool useStampDiscount) {
            MethodId = methodId;
            StampDiscount = useStampDiscount;
            
            // A null or empty code leaves Promocode null, so passing "" and passing null give the
            // same result.
            if (!string.IsNullOrEmpty(promocode)) {
                Promocode = promocode;
            }
        }

        [JsonProperty("methodId", Required = Required.Always)]
        public int MethodId { get; set; }

        [JsonProperty("promoCode", Required = Required.Default)]
        public string? Promocode { get; set; }

        [JsonProperty("stamp_discount", Required = Required.Default)]
        public bool StampDiscount { get; set; }

    }

}
