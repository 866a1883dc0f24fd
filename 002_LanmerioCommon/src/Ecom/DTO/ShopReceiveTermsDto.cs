using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Terms of one receive method of a shop: order minimums, free threshold, weight limits and
    /// delivery time.
    /// </summary>
    public class ShopReceiveTermsDto
    {
        [JsonProperty("cost_min")]
        public int? CostMin { get; set; }

        [JsonProperty("cost_min_adult")]
        public int? CostMinAdult { get; set; }

        [JsonProperty("cost_free")]
        public int? CostFree { get; set; }

        [JsonProperty("weight_max")]
        public int? WeightMax { get; set; }

        [JsonProperty("standard_weight")]
        public decimal? StandardWeight { get; set; }

        [JsonProperty("delivery_time")]
        public int? DeliveryTime { get; set; }
    }
}
