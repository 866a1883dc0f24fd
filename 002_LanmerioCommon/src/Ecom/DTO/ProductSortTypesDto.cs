/*
 * JSON wrapper holding the product sort orders under the items key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class ProductSortTypesDto
    {
        [JsonProperty("items")]
        public List<ProductSortTypeDto> Items { get; set; }
    }
}
