using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Body of PUT /shops/current. The delivery method is the numeric code (1 delivery, 2 pickup,
    /// 3 car pickup, 4 express); a null simulate flag is left out.
    /// </summary>
    public class SetShopRequest
    {
        public SetShopRequest(int shopId, int deliveryMethod, bool? simulate)
        {
            ShopId = shopId;
            DeliveryMethod = deliveryMethod;
            Simulate = simulate;
        }

        [JsonProperty("shop_id")]
        public int ShopId { get; set; }

        [JsonProperty("delivery_method")]
        public int DeliveryMethod { get; set; }

        [JsonProperty("simulate", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Simulate { get; set; }
    }
}
