/*
 * Request body of the block-viewed event with the session id and the viewing time; Newtonsoft
 * writes the timestamp through Iso8601DateTimeConverter.
 */
using System;
using Newtonsoft.Json;

namespace Lanmerio.Common.Recommendations.API.Requests;

/// <summary>
/// A recommendation block came into view.
/// </summary>
public class RecomBlockViewedRequest
{
    [JsonProperty("blockId")]
    public string BlockId { get; set; }

    [JsonProperty("sessionId")]
    public string SessionId { get; set; }

    [JsonProperty("timestamp")]
    [JsonConverter(typeof(Iso8601DateTimeConverter))]
    public DateTime Timestamp { get; set; }
}
