/*
 * Request body of the category view event keyed by path; Newtonsoft writes it under the
 * JsonProperty names, with the timestamp passed through Iso8601DateTimeConverter.
 */
using System;
using Newtonsoft.Json;

namespace Lanmerio.Common.Recommendations.API.Requests;

/// <summary>
/// A category view by category path.
/// </summary>
public class CategoryViewByPathTrackingRequest
{
    [JsonProperty("categoryPath")]
    public string CategoryPath { get; set; }

    [JsonProperty("sessionId")]
    public string SessionId { get; set; }

    [JsonProperty("timestamp")]
    [JsonConverter(typeof(Iso8601DateTimeConverter))]
    public DateTime Timestamp { get; set; }
}
