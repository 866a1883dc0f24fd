/*
 * One filter of a product list as JSON: its name, code and URL, its kind, where it sits in the
 * URL, its sort order, optional bounds, and the option values in Items.
 */
using System.Collections.Generic;
using Lanmerio.Common.Ecom.ProducModels.Filters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.Ecom.DTO
{
    public class ProductFilterDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// StringEnumConverter writes the kind as the enum member's name, not its number, so
        /// renaming a ProductFilterType member changes the JSON.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProductFilterType Type { get; set; }

        [JsonProperty("isFixed")]
        public bool IsFixed { get; set; }

        [JsonProperty("isUrlContain")]
        public bool IsUrlContain { get; set; }

        [JsonProperty("positionInUrl")]
        public int? PositionInUrl { get; set; }

        [JsonProperty("sort")]
        public int Sort { get; set; }

        /// <summary>
        /// Min and Max are nullable, so a missing bound reads as null, not 0.
        /// </summary>
        [JsonProperty("min")]
        public int? Min { get; set; }

        [JsonProperty("max")]
        public int? Max { get; set; }

        [JsonProperty("disabled")]
        public bool? Disabled { get; set; }

        [JsonProperty("isForActive")]
        public bool IsForActive { get; set; }

        [JsonProperty("items")]
        public List<ProductResultFilterMultiItemDTO> Items { get; set; }
    }
}
