/*
 * Answer to a filter request: filters, required redirects, a product count and the selected
 * filters. SelectedFilters values are object, so nested JSON arrives as Json.NET tokens, not typed
 * lists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class ProductFilterResponseDto
    {
        [JsonProperty("filters")]
        public List<ProductFilterDto> Filters { get; set; }

        [JsonProperty("requiredRedirectFor")]
        public List<RequestRedirectDto> RequiredRedirectFor { get; set; }

        [JsonProperty("productCounter")]
        public int ProductCounter { get; set; }

        [JsonProperty("selectedFilters")]
        public Dictionary<string, object> SelectedFilters { get; set; }
    }
}
