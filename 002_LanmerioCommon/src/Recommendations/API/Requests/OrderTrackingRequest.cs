/*
 * Request body of the order tracking event for one product line; Newtonsoft serializes it under
 * the JsonProperty names, with the timestamp passed through Iso8601DateTimeConverter.
 */
using System;
using Newtonsoft.Json;

namespace Lanmerio.Common.Recommendations.API.Requests;

/// <summary>
/// One ordered product line: unit price, quantity and the order's transaction id.
/// </summary>
public class OrderTrackingRequest
{
    [JsonProperty("productId")]
    public long ProductId { get; set; }

    [JsonProperty("stockId")]
    public string StockId { get; set; }

    [JsonProperty("price")]
    public decimal Price { get; set; }

    /// <summary>
    /// Decimal, so a fractional quantity such as 1.5 is sent as it is.
    /// </summary>
    [JsonProperty("quantity")]
    public decimal Quantity { get; set; }

    [JsonProperty("transaction")]
    public string Transaction { get; set; }

    [JsonProperty("sessionId")]
    public string SessionId { get; set; }

    [JsonProperty("timestamp")]
    [JsonConverter(typeof(Iso8601DateTimeConverter))]
    public DateTime Timestamp { get; set; }
}
