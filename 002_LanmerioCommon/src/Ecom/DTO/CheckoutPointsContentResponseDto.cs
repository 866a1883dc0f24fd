/*
 * Points balance payload: total and available points as integers, plus the burnable-points text
 * kept as a raw string.
 */
#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutPointsContentResponseDto {

        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("available")]
        public int Available { get; set; }

        [JsonProperty("burnable_points")]
        public string? BurnablePointsText { get; set; }

    }
}
