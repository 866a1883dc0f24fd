/*
 * JSON shape of a saved car.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class CarDto
    {
        /// <summary>
        /// With DefaultValueHandling.Ignore, a null Id is left out when serializing, so a car
        /// without an id is sent without that key.
        /// </summary>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Id { get; set; }

        [JsonProperty("default")]
        public bool Default { get; set; }

        [JsonProperty("car_number")]
        public string CarNumber { get; set; } = string.Empty;

        [JsonProperty("car_mark")]
        public string CarMark { get; set; } = string.Empty;

        [JsonProperty("car_color")]
        public string CarColor { get; set; } = string.Empty;
    }
}
