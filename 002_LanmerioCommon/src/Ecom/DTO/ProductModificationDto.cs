/*
 * A product modification as JSON: code, name, display kind as an enum name string, and its values.
 * Values starts as an empty list, so an absent key leaves it empty, not null.
 */
using System.Collections.Generic;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.Ecom.DTO
{
    public class ProductModificationDto
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("viewType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProductModificationViewType ViewType { get; set; }

        [JsonProperty("values")]
        public List<ProductModificationValueDto> Values { get; set; } = new();
    }
}
