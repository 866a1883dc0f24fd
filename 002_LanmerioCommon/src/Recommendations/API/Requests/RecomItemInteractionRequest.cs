using System;
using Newtonsoft.Json;

namespace Lanmerio.Common.Recommendations.API.Requests;

/// <summary>
/// A tap on or basket add of a product shown in a recommendation block.
/// </summary>
public class RecomItemInteractionRequest
{
    [JsonProperty("productId")]
    public long ProductId { get; set; }

    [JsonProperty("stockId")]
    public string StockId { get; set; }

    [JsonProperty("blockId")]
    public string BlockId { get; set; }

    [JsonProperty("sessionId")]
    public string SessionId { get; set; }

    [JsonProperty("timestamp")]
    [JsonConverter(typeof(Iso8601DateTimeConverter))]
    public DateTime Timestamp { get; set; }
}
