/*
 * An amount with its currency and item count. Value is nullable, so an absent amount stays null,
 * not zero.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {
    public class CheckoutPrice {

        [JsonProperty("value")]
        public decimal? Value { get; set; }

        [JsonProperty("currency")]
        public string? Currency { get; set; }

        [JsonProperty("items_count")]
        public int Quantity { get; set; }

    }

}
