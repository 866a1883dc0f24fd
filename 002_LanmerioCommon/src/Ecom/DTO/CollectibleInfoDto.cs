/*
 * Stamps a product collects, from the product JSON, with an optional limit; limit_type arrives as
 * a string and StringEnumConverter maps it to LimitType by name.
 */
using Lanmerio.Common.Ecom.ProducModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.Ecom.DTO
{
    public class CollectibleInfoDto
    {
        [JsonProperty("stamps")]
        public int Stamps { get; set; }

        [JsonProperty("limit")]
        public double? Limit { get; set; }

        [JsonProperty("limit_type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public LimitType? LimitType { get; set; }

        [JsonProperty("informer_text")]
        public string InformerText { get; set; }
    }
}
