/*
 * Wraps the "delayedPoints" JSON array. The list starts empty, so it is non-null when the key is
 * absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos {
    public class LoyaltyDelayedPointsDTO {
        [JsonProperty("delayedPoints")]
        public List<LoyaltyDelayedPointsEntryDTO> DelayedPoints { get; set; } = new List<LoyaltyDelayedPointsEntryDTO>();
    }
}
