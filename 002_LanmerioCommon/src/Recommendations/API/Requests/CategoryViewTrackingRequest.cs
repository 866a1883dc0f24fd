/*
 * Request body of the category view event keyed by numeric id; Newtonsoft writes it under the
 * JsonProperty names, with the timestamp passed through Iso8601DateTimeConverter.
 */
using System;
using Newtonsoft.Json;

namespace Lanmerio.Common.Recommendations.API.Requests;

/// <summary>
/// A category view by category id.
/// </summary>
public class CategoryViewTrackingRequest
{
    [JsonProperty("categoryId")]
    public long CategoryId { get; set; }

    [JsonProperty("sessionId")]
    public string SessionId { get; set; }

    [JsonProperty("timestamp")]
    [JsonConverter(typeof(Iso8601DateTimeConverter))]
    public DateTime Timestamp { get; set; }
}
