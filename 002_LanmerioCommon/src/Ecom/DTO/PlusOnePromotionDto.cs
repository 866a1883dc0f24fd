/*
 * A +1 promotion from the product JSON; the start and end dates stay raw strings, not parsed here.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class PlusOnePromotionDto
    {
        [JsonProperty("value")]
        public int? Value { get; set; }

        [JsonProperty("date_start")]
        public string DateStart { get; set; }

        [JsonProperty("date_end")]
        public string DateEnd { get; set; }
    }
}
