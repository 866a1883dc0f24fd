/*
 * This is the JSON payload for rolling out a loyalty card. It holds the holder's name and birth
 * date as plain strings, the card's two identifiers, and a nested permissions object.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class LoyaltyCardRolloutDto
    {
        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("birthDate")]
        public string BirthDate { get; set; }
        
        /// <summary>
        /// The wire names are identifierNo and identifierSecretNo, not the property names. Renaming
        /// the property leaves the JSON unchanged, but editing the attribute string changes it.
        /// </summary>
        [JsonProperty("identifierNo")]
        public string CardNumber { get; set; }

        [JsonProperty("identifierSecretNo")]
        public string CvcCode { get; set; }

        [JsonProperty("permissions")]
        public LoyaltyCardRolloutPermissionsDto Permissions { get; set; }
    }
}
