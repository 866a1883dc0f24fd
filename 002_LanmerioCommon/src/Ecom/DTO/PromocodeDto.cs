/*
 * A promo code with its status, optional condition text, discount id and change amount. Status has
 * no StringEnumConverter, so it is written as the enum's number.
 */
using Lanmerio.Common.Ecom.Cart.Enums;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class PromocodeDto
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("status")]
        public PromocodeStatus Status { get; set; }

        [JsonProperty("condition")]
        public string? Condition { get; set; }

        [JsonProperty("discount_id")]
        public int? DiscountId { get; set; }

        [JsonProperty("change")]
        public decimal? Change { get; set; }
    }
}
