/*
 * Reads a shop from snake_case JSON. The hours and both method lists start filled, so absent keys
 * leave them empty, not null; flags, times, terms, replacements and distance stay null when
 * absent.
 */
using System.Collections.Generic;
using Lanmerio.Common.Ecom.Replacements;
using Newtonsoft.Json;
using PaymentMethod = Lanmerio.Common.Profile.Orders.Enums.PaymentMethod;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// A shop of the city with its opening hours, receive and payment methods and the terms of
    /// each receive method; ShopDtoMapper turns it into a Store.
    /// </summary>
    public class ShopDto
    {
        /// <summary>
        /// MerchantId is an int here, while RepeatCartRequest carries a merchant id as a string.
        /// </summary>
        [JsonProperty("merchant_id")]
        public int MerchantId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("region_id")]
        public long RegionId { get; set; }

        [JsonProperty("address_string")]
        public string? AddressString { get; set; }

        [JsonProperty("time_work")]
        public TimeWorkDto TimeWork { get; set; } = new();

        [JsonProperty("receive_methods")]
        public List<ReceiveMethod> ReceiveMethods { get; set; } = new();

        /// <summary>
        /// PaymentMethod is the profile orders enum, brought in by the alias in the usings.
        /// </summary>
        [JsonProperty("payment_methods")]
        public List<PaymentMethod> PaymentMethods { get; set; } = new();

        [JsonProperty("collect_order")]
        public bool? CollectOrder { get; set; }

        [JsonProperty("delivery_to_door")]
        public bool? DeliveryToDoor { get; set; }

        /// <summary>
        /// The express and delivery times are raw strings; nothing here parses them.
        /// </summary>
        [JsonProperty("express_starts_at")]
        public string? ExpressStartsAt { get; set; }

        [JsonProperty("express_ends_at")]
        public string? ExpressEndsAt { get; set; }

        [JsonProperty("delivery_starts_at")]
        public string? DeliveryStartsAt { get; set; }

        [JsonProperty("default")]
        public bool Default { get; set; }

        /// <summary>
        /// Each receive method has its own terms object, read from its own key; it is null when
        /// that key is absent.
        /// </summary>
        [JsonProperty("express_delivery")]
        public ShopReceiveTermsDto? ExpressDelivery { get; set; }

        [JsonProperty("delivery")]
        public ShopReceiveTermsDto? Delivery { get; set; }

        [JsonProperty("pickup")]
        public ShopReceiveTermsDto? Pickup { get; set; }

        [JsonProperty("car_pickup")]
        public ShopReceiveTermsDto? CarPickup { get; set; }

        [JsonProperty("replacements")]
        public List<ReplacementDto>? Replacements { get; set; }

        /// <summary>
        /// Read from the distance key; null when the answer carries none.
        /// </summary>
        [JsonProperty("distance")]
        public double? DistanceFromUserLocation { get; set; }
    }
}
