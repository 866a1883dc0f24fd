/*
 * Car list wrapper; the cars arrive under the JSON key "data".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class CarsResponse
    {
        [JsonProperty("data")]
        public List<CarDto> Cars { get; set; }
    }
}
