using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// A region (city) of the shop with the FIAS ids of the regions it covers.
    /// </summary>
    public class RegionDto
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("fias_id")]
        public Guid FiasId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("default")]
        public bool Default { get; set; }

        [JsonProperty("child_regions")]
        public List<RegionDto>? childRegions { get; set; }

        [JsonProperty("in_loyalty")]
        public bool InLoyalty { get; set; }
    }
}
