/*
 * A discount given both as an amount and as a percent read from "size". It also carries an end
 * date kept as text and the "is_pl_discount" flag.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class DiscountDto {

        [JsonProperty("value")]
        public double? Value { get; set; }

        [JsonProperty("size")]
        public int? ValueInPercent { get; set; }

        [JsonProperty("date_end")]
        public string? EndDate { get; set; }

        [JsonProperty("is_pl_discount")]
        public bool IsLoyaltyProgramDiscount { get; set; }

    }

}
