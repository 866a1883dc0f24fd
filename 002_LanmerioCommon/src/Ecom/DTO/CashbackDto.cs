/*
 * Cashback terms as JSON, all optional. StringEnumConverter reads and writes limit_type as the
 * enum member's name rather than a number.
 */
using Lanmerio.Common.Ecom.ProducModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.Ecom.DTO
{
    public class CashbackDto
    {
        [JsonProperty("point")]
        public int? Point { get; set; }

        [JsonProperty("percent")]
        public int? Percent { get; set; }

        [JsonProperty("limit_type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public LimitType? LimitType { get; set; }

        [JsonProperty("limit")]
        public double? Limit { get; set; }

        [JsonProperty("is_delayed")]
        public bool? IsDelayed { get; set; }
    }
}
