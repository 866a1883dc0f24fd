/*
 * Describes a customer's point balance as read with Newtonsoft.Json. It holds a flag for whether a
 * PIN is set and a sequence of entries, one per point type, each with settled and delayed amounts.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos.Balance
{
    public class LoyaltyProgramBalanceDetailsDto
    {
        [JsonProperty("pinSet")] public bool PinSet { get; set; }
        [JsonProperty("pointBalances")] public IEnumerable<LoyaltyProgramBalanceDetailsItemDto> Balances { get; set; }
    }

    public class LoyaltyProgramBalanceDetailsItemDto
    {
        [JsonProperty("pointType")] public string PointsType { get; set; }
        [JsonProperty("pointTypeName")] public string PointsTypeName { get; set; }
        [JsonProperty("delayedPoints")] public decimal DelayedPoints { get; set; }
        [JsonProperty("points")] public decimal Points { get; set; }
        /// <summary>
        /// Null when the JSON omits the key or sends null, since the property is nullable.
        /// </summary>
        [JsonProperty("balanceDate")] public DateTime? BalanceDate { get; set; }
        [JsonProperty("customerId")] public int CustomerId { get; set; }
    }
}
