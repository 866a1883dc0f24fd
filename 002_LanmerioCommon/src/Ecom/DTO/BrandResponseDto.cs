/*
 * JSON shape pairing a brand id with its category list; a missing id deserializes as 0.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class BrandResponseDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("categories")]
        public List<CategoryDto> Categories { get; set; }
    }
}
