/*
 * Holds one catalog category for Newtonsoft.Json. Child categories of the same type nest under
 * "items", so a whole category tree deserializes in one pass.
 */
#nullable enable

#region

using Newtonsoft.Json;
using System.Collections.Generic;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CategoryDto {

        /// <summary>
        /// Required.Always makes deserialization throw when "id" is missing or null.
        /// </summary>
        [JsonProperty("id", Required = Required.Always)]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string? Name { get; set; }

        [JsonProperty("code")]
        public string? Code { get; set; }

        [JsonProperty("isAdult", Required = Required.Default)]
        public bool? IsAdult { get; set; }

        [JsonProperty("icon")]
        public string? Icon { get; set; }

        [JsonProperty("items")]
        public List<CategoryDto>? Items { get; set; }

        [JsonProperty("image")]
        public string? Image { get; set; }

        [JsonProperty("mobileImage")]
        public string? TopCategoryImageId { get; set; }

        [JsonProperty("mobile_image_url")]
        public string? TopCategoryImageUrl { get; set; }

        /// <summary>
        /// Stays 0 when "productsCount" is absent, since the property is not nullable.
        /// </summary>
        [JsonProperty("productsCount")]
        public int ProductsCount { get; set; }
        
        /// <summary>
        /// Newtonsoft.Json converts the JSON object's string keys to int while deserializing this
        /// map.
        /// </summary>
        [JsonProperty("sort")]
        public Dictionary<int, ProductSortSelectionDto>? DefaultSortMap { get; set; }

    }

}
