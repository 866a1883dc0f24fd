/*
 * Models the full detail of one transaction as read with Newtonsoft.Json, with nested types for
 * attributes, point balances per type, products with their processed points, and triggered rules.
 * Nearly every field is nullable, so keys the service leaves out stay null; only the transaction
 * number, which starts empty, and the date are non-nullable. Processed points and triggered rules
 * both carry a trlId key.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class TransactionDetailsDto
    {

        [JsonProperty("trnNo")] public string TransactionNumber { get; set; } = string.Empty;

        [JsonProperty("accountId")] public long? AccountId { get; set; }

        [JsonProperty("attributes")] public List<AttributeDto>? Attributes { get; set; }

        [JsonProperty("channel")] public string? Channel { get; set; }

        [JsonProperty("currencyCode")] public string? CurrencyCode { get; set; }

        [JsonProperty("currencyName")] public string? CurrencyName { get; set; }

        [JsonProperty("customerId")] public long? CustomerId { get; set; }

        /// <summary>
        /// Non-nullable, so a missing key leaves DateTime.MinValue, and a JSON null makes
        /// deserialization throw.
        /// </summary>
        [JsonProperty("date")] public DateTime Date { get; set; }

        [JsonProperty("delayedPoints")] public decimal? DelayedPoints { get; set; }

        [JsonProperty("bookDate")] public DateTime? DelayedPointsBookDate { get; set; }

        [JsonProperty("discountValue")] public long? DiscountValue { get; set; }

        [JsonProperty("identifierId")] public long? IdentifierId { get; set; }
        
        [JsonProperty("identifierNo")] public string? IdentifierNo { get; set; }

        [JsonProperty("incentiveValue")] public long? IncentiveValue { get; set; }

        [JsonProperty("location")] public string? Location { get; set; }

        [JsonProperty("locationName")] public string? LocationName { get; set; }

        [JsonProperty("partner")] public string? Partner { get; set; }

        [JsonProperty("partnerName")] public string? PartnerName { get; set; }

        [JsonProperty("points")] public decimal? Points { get; set; }

        [JsonProperty("pointsBalances")] public List<PointsBalanceDto>? PointsBalances { get; set; }

        [JsonProperty("processDate")] public DateTimeOffset? ProcessDate { get; set; }

        [JsonProperty("products")] public List<ProductDto>? Products { get; set; }

        [JsonProperty("shared")] public bool? Shared { get; set; }

        [JsonProperty("status")] public string? Status { get; set; }

        [JsonProperty("statusName")] public string? StatusName { get; set; }

        [JsonProperty("totalValue")] public double? TotalValue { get; set; }

        [JsonProperty("transactionId")] public long? TransactionId { get; set; }

        [JsonProperty("triggeredRules")] public List<TriggeredRuleDto>? TriggeredRules { get; set; }

        [JsonProperty("type")] public string? Type { get; set; }

        [JsonProperty("typeName")] public string? TypeName { get; set; }
    }

    /// <summary>
    /// Free-form code and value pair; both sides stay text, so any typed meaning is left to the
    /// caller.
    /// </summary>
    public class AttributeDto
    {
        [JsonProperty("code")]
        public string? Code { get; set; }

        [JsonProperty("value")]
        public string? Value { get; set; }
    }

    /// <summary>
    /// Balance line for one point type, shared with LoyaltyProgramPurchaseDto; PointType reuses the
    /// ExpirationPointType enum, while PointTypeName stays a string.
    /// </summary>
    public class PointsBalanceDto
    {
        [JsonProperty("customerId")]
        public long? CustomerId { get; set; }

        [JsonProperty("pointType")]
        public ExpirationPointType? PointType { get; set; }

        [JsonProperty("pointTypeName")]
        public string? PointTypeName { get; set; }

        [JsonProperty("points")]
        public decimal? Points { get; set; }

        [JsonProperty("status")]
        public string? Status { get; set; }
        
        [JsonProperty("statusName")]
        public string? StatusName { get; set; }

        [JsonProperty("billingPartner")]
        public string? BillingPartner { get; set; }

        /// <summary>
        /// Read as a string rather than a DateTime, so nothing here checks that it is a date;
        /// callers parse it themselves.
        /// </summary>
        [JsonProperty("expirationDate")]
        public string? ExpirationDate { get; set; }
    }

    /// <summary>
    /// One point award on a product line; TrlId is read from the same trlId key that
    /// TriggeredRuleDto uses, and TrlResultId is a separate id.
    /// </summary>
    public class ProcessedPointDto
    {
        [JsonProperty("pointType")]
        public ExpirationPointType? PointType { get; set; }

        [JsonProperty("points")]
        public decimal? Points { get; set; }

        [JsonProperty("trlId")]
        public long? TrlId { get; set; }

        [JsonProperty("trlResultId")]
        public long? TrlResultId { get; set; }
    }

    /// <summary>
    /// Product line within a transaction: quantity and value are doubles, points are decimal, and
    /// ProcessedPoints nests the awards for that product by point type.
    /// </summary>
    public class ProductDto
    {
        [JsonProperty("code")]
        public string? Code { get; set; }

        [JsonProperty("domain")]
        public string? Domain { get; set; }

        [JsonProperty("points")]
        public decimal? Points { get; set; }

        [JsonProperty("processedPoints")]
        public List<ProcessedPointDto>? ProcessedPoints { get; set; }

        [JsonProperty("quantity")]
        public double? Quantity { get; set; }

        [JsonProperty("value")]
        public double? Value { get; set; }

        [JsonProperty("image")]
        public long? Image { get; set; }

        [JsonProperty("name")]
        public string? Name { get; set; }
    }

    /// <summary>
    /// Order is read as a plain long; nothing here sorts the rules by it.
    /// </summary>
    public class TriggeredRuleDto
    {
        [JsonProperty("code")]
        public string? Code { get; set; }

        [JsonProperty("order")]
        public long? Order { get; set; }

        [JsonProperty("trlId")]
        public long? TrlId { get; set; }
    }

}
