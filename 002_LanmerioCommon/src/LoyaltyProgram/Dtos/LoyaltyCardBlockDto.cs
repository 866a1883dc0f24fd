/*
 * Carries a fraud flag and a reason text, serialized under the JSON names "fraud" and "reason".
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class LoyaltyCardBlockDto
    {
        [JsonProperty("fraud")]
        public bool Fraud { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }
    }
}
