/*
 * Carries the loyalty id from enrollment; it is null when the key is absent or null.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class LoyaltyEnrollmentDto
    {
        [JsonProperty("loyalty_id")]
        public int? LoyaltyId { get; set; }
    }
}
