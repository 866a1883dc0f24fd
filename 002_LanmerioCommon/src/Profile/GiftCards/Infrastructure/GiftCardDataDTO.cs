/*
 * Holds a gift-card lookup result read from JSON: amount, expiry date, error code and error text.
 * It derives from DomainError, so an instance is also a domain error.
 */
using System;
using Lanmerio.Common.Base.Errors.Domain;
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.GiftCards.Infrastructure
{
    public class GiftCardDataDTO : DomainError
    {
        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        /// <summary>
        /// The JSON key "validityDate" maps to the ExpiryDate property.
        /// </summary>
        [JsonProperty("validityDate")]
        public DateTime ExpiryDate { get; set; }

        [JsonProperty("errorCode")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// Starts as an empty string, so it stays non-null when the JSON has no errorText key.
        /// </summary>
        [JsonProperty("errorText")]
        public string ErrorText { get; set; } = string.Empty;
    }
}
