using System;
using Newtonsoft.Json;

namespace Lanmerio.Common.Recommendations.API.Requests;

/// <summary>
/// A product event (view, add to basket) of one session in one store.
/// </summary>
public class ProductTrackingRequest
{
    [JsonProperty("productId")]
    public long ProductId { get; set; }

    [JsonProperty("stockId")]
    public string StockId { get; set; }

    [JsonProperty("sessionId")]
    public string SessionId { get; set; }

    [JsonProperty("timestamp")]
    [JsonConverter(typeof(Iso8601DateTimeConverter))]
    public DateTime Timestamp { get; set; }
}
