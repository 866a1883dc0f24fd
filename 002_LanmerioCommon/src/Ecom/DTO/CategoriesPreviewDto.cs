/*
 * Category preview response: a list of subcategory entries, each wrapping one category under the
 * "category" key; both levels may be absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class CategoriesPreviewDto
    {
        [JsonProperty("subCategories")]
        public List<CategoriesPreviewItemDto> SubCategories { get; set; }
    }

    public class CategoriesPreviewItemDto
    {
        [JsonProperty("category")]
        public CategoryDto Category { get; set; }
    }
}
