/*
 * Wraps the result of a balance lookup: the optional balance details, plus the identifier, a
 * status, and flags for redemption, PIN requirement and sales.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos.Balance
{
    public class LoyaltyProgramBalanceResponseDto
    {
        /// <summary>
        /// Stays null when the key is absent, so readers must check it before reading Balances.
        /// </summary>
        [JsonProperty("balance")] public LoyaltyProgramBalanceDetailsDto? Balance { get; set; }

        [JsonProperty("identifierNo")] public string IdentifierNumber { get; set; }

        [JsonProperty("status")] public string Status { get; set; }

        [JsonProperty("redemptionEnabled")] public bool RedemptionEnabled { get; set; }

        [JsonProperty("redemptionRequiresPin")]
        public bool RedemptionRequiresPin { get; set; }

        [JsonProperty("salesEnabled")] public bool SalesEnabled { get; set; }

        [JsonProperty("totalPointBalance")] public bool TotalPointBalance { get; set; }
    }
}
