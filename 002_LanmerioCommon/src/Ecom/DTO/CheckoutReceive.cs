/*
 * How an order is received: the method, a delivery address or pickup details, dates, promo code,
 * replacement method, points spent and the stamp-discount flag. Both the commit request and the
 * earlier-order data use this shape.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutReceive {

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("methodId")]
        public int MethodId { get; set; }

        [JsonProperty("deliveryAddress")]
        public UserAddress? DeliveryAddress { get; set; }

        [JsonProperty("delivery_to_door")]
        public bool DeliveryToDoor { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore leaves deliveryDate and deliveryDateTime out of the serialized
        /// JSON when they are null. The pickup fields are still written as null.
        /// </summary>
        [JsonProperty("deliveryDate", NullValueHandling = NullValueHandling.Ignore)]
        public string? DeliveryDate { get; set; }

        [JsonProperty("deliveryDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public string? DeliveryDateTime { get; set; }

        [JsonProperty("pickUpComment")]
        public string? PickupComment { get; set; }

        [JsonProperty("pickupDate")]
        public string? PickupDate { get; set; }

        [JsonProperty("pickupDateTime")]
        public string? PickupDateTime { get; set; }

        [JsonProperty("promoCode")]
        public string? Promocode { get; set; }

        [JsonProperty("replacement_method_id")]
        public int? ReplacementMethodId { get; set; }

        [JsonProperty("used_points")]
        public int UsedPoints { get; set; }

        /// <summary>
        /// Maps the "stamp_discount" key, the same key that
        /// CheckoutDataRequestContent.StampDiscount writes.
        /// </summary>
        [JsonProperty("stamp_discount")]
        public bool DiscardStamps { get; set; }

    }

}
