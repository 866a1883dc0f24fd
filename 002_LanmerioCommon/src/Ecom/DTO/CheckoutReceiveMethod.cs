/*
 * One receive method offered at checkout. It has a price and a cost, service and method ids, and
 * date lists for delivery or for pickup.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutReceiveMethod {

        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// Price and Cost share the CheckoutPrice shape, so each carries its own value, currency
        /// and item count.
        /// </summary>
        [JsonProperty("price")]
        public CheckoutPrice? Price { get; set; }

        [JsonProperty("cost")]
        public CheckoutPrice? Cost { get; set; }

        [JsonProperty("serviceId")]
        public long ServiceId { get; set; }

        [JsonProperty("methodId")]
        public long MethodId { get; set; }

        [JsonProperty("deliveryInfo")]
        public TimeSlotsInfo? DeliveryInfo { get; set; }

        [JsonProperty("pickupInfo")]
        public TimeSlotsInfo? PickupInfo { get; set; }

    }

}
