/*
 * Represents one purchase-history entry: transaction id and number, account, operation type, date,
 * totals, points, channel, store, comments and balances per point type.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class LoyaltyProgramPurchaseDto
    {
        [JsonProperty("transactionId")] public long TransactionId { get; set; }

        [JsonProperty("trnNo")] public string TransactionNumber { get; set; } = string.Empty;

        /// <summary>
        /// The accountId key is read as a string here, while TransactionDetailsDto reads the same
        /// key as a long.
        /// </summary>
        [JsonProperty("accountId")] public string? Id { get; set; }

        /// <summary>
        /// LoyaltyPurchaseOperationTypeConverter maps the raw type code, so a null or unknown code
        /// becomes Undefined instead of failing deserialization.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(LoyaltyPurchaseOperationTypeConverter))]
        public LoyaltyPurchaseOperationTypeDto OperationType { get; set; }

        [JsonProperty("date")] public DateTime? DateOperation { get; set; }

        [JsonProperty("totalValue")] public decimal Total { get; set; }

        [JsonProperty("points")] public decimal Points { get; set; }

        [JsonProperty("channel")] public string? Source { get; set; }

        [JsonProperty("location")] public string? StoreExternalId { get; set; }

        [JsonProperty("comments")] public string? Comments { get; set; }

        [JsonProperty("pointsBalances")] public List<PointsBalanceDto>? PointsBalances { get; set; }
    }
}
