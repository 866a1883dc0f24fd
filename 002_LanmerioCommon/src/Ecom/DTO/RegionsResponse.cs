/*
 * Regions list wrapper; it starts empty, so an absent key gives no null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class RegionsResponse
    {
        [JsonProperty("regions")]
        public List<RegionDto> Regions { get; set; } = new List<RegionDto>();
    }
}
