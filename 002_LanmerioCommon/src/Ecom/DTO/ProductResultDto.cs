using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// One page of a product list; Range is the size of the whole list.
    /// </summary>
    public class ProductResultDto
    {
        [JsonProperty("items")]
        public List<ProductDto> Items { get; set; }

        [JsonProperty("range")]
        public int Range { get; set; }
    }
}
