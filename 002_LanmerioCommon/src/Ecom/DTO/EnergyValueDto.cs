/*
 * Nutrition values of a product from the product JSON; each is nullable, so a missing value stays
 * null instead of reading as zero.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class EnergyValueDto
    {
        [JsonProperty("proteins")]
        public double? Proteins { get; set; }

        [JsonProperty("fats")]
        public double? Fats { get; set; }

        [JsonProperty("carbs")]
        public double? Carbs { get; set; }

        [JsonProperty("calories")]
        public double? Calories { get; set; }
    }
}
