/*
 * Request body that serializes the given filter map under "filters". The getter-only property
 * holds the passed dictionary by reference, not a copy.
 */
#nullable enable

#region

using System.Collections.Generic;
using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public sealed class FilterRequestDto {

        public FilterRequestDto(IReadOnlyDictionary<string, object> filters) {
            Filters = filters;
        }

        [JsonProperty("filters")]
        public IReadOnlyDictionary<string, object> Filters { get; }

    }

}
