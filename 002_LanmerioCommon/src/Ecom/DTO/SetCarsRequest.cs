using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// The customer's whole car list; the backend replaces its list with it.
    /// </summary>
    public class SetCarsRequest
    {
        public SetCarsRequest(List<CarDto> cars)
        {
            Cars = cars;
        }

        [JsonProperty("data")]
        public List<CarDto> Cars { get; set; }
    }
}
