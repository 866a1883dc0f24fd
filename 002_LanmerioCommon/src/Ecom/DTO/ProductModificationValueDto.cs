/*
 * Carries one product modification value, its description and images, bound to JSON by
 * Newtonsoft.Json.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class ProductModificationValueDto
    {
        [JsonProperty("value")]
        public string Value { get; set; } = string.Empty;

        /// <summary>
        /// Unlike the strings, this list has no default, so it stays null when the JSON omits the
        /// key.
        /// </summary>
        [JsonProperty("image")]
        public List<string>? Image { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; } = string.Empty;

        [JsonProperty("previewImageId")]
        public string PreviewImageId { get; set; } = string.Empty;
    }
}
