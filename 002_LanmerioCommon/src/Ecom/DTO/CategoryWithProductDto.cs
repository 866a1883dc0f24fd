/*
 * Groups found products under a category name, together with the code and name of its parent
 * category. Every field is optional and stays null when its key is absent.
 */
#nullable enable

#region

using Newtonsoft.Json;
using System.Collections.Generic;

#endregion

namespace Lanmerio.Common.Ecom.DTO {
    
    public class CategoryWithProductDto {

        [JsonProperty("name")]
        public string? Name { get; set; }
        
        [JsonProperty("parentCategoryCode")]
        public string? ParentCategoryCode { get; set; }

        [JsonProperty("parentCategoryName")]
        public string? ParentCategoryName { get; set; }

        [JsonProperty("products")]
        public List<ProductSearchDto>? Products { get; set; }

    }

}
