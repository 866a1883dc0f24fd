/*
 * Holds one delayed-points entry as read from JSON, tying a transaction id and number to a point
 * type, an amount and a customer.
 */
using Newtonsoft.Json;
using System;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class LoyaltyDelayedPointsEntryDTO
    {
        [JsonProperty("transactionId")]
        public long TransactionId { get; set; }
        /// <summary>
        /// The string properties start as empty strings, so a missing key leaves "" rather than
        /// null; an explicit JSON null still overwrites them.
        /// </summary>
        [JsonProperty("trnNo")]
        public string TransactionNumber { get; set; } = string.Empty;
        [JsonProperty("pointType")]
        public string PointsType { get; set; } = string.Empty;
        [JsonProperty("pointTypeName")]
        public string PointsTypeName { get; set; } = string.Empty;
        [JsonProperty("points")]
        public decimal Points { get; set; }
        [JsonProperty("customerId")]
        public long CustomerId { get; set; }
        [JsonProperty("bookDate")]
        public DateTime? BookDate { get; set; }
        [JsonProperty("trnDate")]
        public DateTime TransactionDate { get; set; }
    }
}
