/*
 * Nullable annotations mark what readers must null-check: Shop, Deliveries, Payments, Promocode, a
 * delivery's Date and Time, and a payment's Sum.
 */
#nullable enable

using System;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Recommendations;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// A placed order as the checkout thanks page returns it: the order, its shop, deliveries with
    /// their products, and payments.
    /// </summary>
    public class OrderDetailsDto
    {
        /// <summary>
        /// null! only quiets nullable analysis; Json.NET sets it when the key is present, and
        /// CheckoutItemViewModel reads it without a check.
        /// </summary>
        [JsonProperty("order")]
        public OrderInfoDto Order { get; set; } = null!;

        [JsonProperty("shop")]
        public ShopDto? Shop { get; set; }

        [JsonProperty("deliveries")]
        public DeliveryDto[]? Deliveries { get; set; }

        [JsonProperty("payments")]
        public PaymentDto[]? Payments { get; set; }

        public class OrderInfoDto
        {
            [JsonProperty("id")]
            public long Id { get; set; }

            [JsonProperty("number")]
            public string Number { get; set; } = string.Empty;

            [JsonProperty("isAdult")]
            public bool IsAdult { get; set; }

            [JsonProperty("promocode")]
            public string? Promocode { get; set; }

            /// <summary>The order's sum, paid or not.</summary>
            [JsonProperty("price")]
            public decimal Price { get; set; }
        }

        public class DeliveryDto
        {
            /// <summary>
            /// No converter is attached, so Json.NET's default enum reading applies.
            /// </summary>
            [JsonProperty("methodId")]
            public ReceivingMethod MethodId { get; set; }

            [JsonProperty("date")]
            public DateTime? Date { get; set; }

            [JsonProperty("time")]
            public string? Time { get; set; }

            /// <summary>
            /// A missing products key leaves an empty array; an explicit null in the JSON still
            /// sets null.
            /// </summary>
            [JsonProperty("products")]
            public ProductShort[] Products { get; set; } = Array.Empty<ProductShort>();
        }

        public class PaymentDto
        {
            /// <summary>
            /// CheckoutItemViewModel treats a null sum like zero when deciding whether the order is
            /// paid.
            /// </summary>
            [JsonProperty("sum")]
            public decimal? Sum { get; set; }
        }
    }
}
