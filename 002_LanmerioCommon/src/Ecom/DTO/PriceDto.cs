/*
 * A price from the product JSON; Mapper.Map fills a missing value with 0 and a missing unit type
 * with Unit.
 */
using Lanmerio.Common.Ecom.Products;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class PriceDto
    {
        [JsonProperty("value")]
        public double? Value { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

        [JsonProperty("unitType")]
        public ProductUnitType? UnitType { get; set; }
    }
}
