/*
 * A product's brand from the product JSON: its code and display name.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class BrandDto
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
