/*
 * Holds seven contact-channel consent flags, nested under "permissions" in the rollout payload.
 * Each flag starts as false, so a new instance, or JSON that omits a key, grants nothing on that
 * channel.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class LoyaltyCardRolloutPermissionsDto
    {
        [JsonProperty("adverts")]
        public bool Adverts { get; set; } = false;

        [JsonProperty("email")]
        public bool Email { get; set; } = false;

        [JsonProperty("facebook")]
        public bool Facebook { get; set; } = false;

        [JsonProperty("info")]
        public bool Info { get; set; } = false;

        [JsonProperty("phone")]
        public bool Phone { get; set; } = false;

        [JsonProperty("post")]
        public bool Post { get; set; } = false;

        [JsonProperty("sms")]
        public bool Sms { get; set; } = false;
    }
}
