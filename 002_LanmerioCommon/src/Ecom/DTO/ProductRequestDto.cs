using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Body of the product list request: the filters keyed by filter code (category, brand,
    /// is_adult and the selected filter values).
    /// </summary>
    public sealed class ProductRequestDto
    {
        public ProductRequestDto(IReadOnlyDictionary<string, object> filters)
        {
            Filters = filters;
        }

        [JsonProperty("filters")]
        public IReadOnlyDictionary<string, object> Filters { get; }
    }
}
