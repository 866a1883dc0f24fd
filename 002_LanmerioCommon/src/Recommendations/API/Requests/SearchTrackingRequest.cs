/*
 * Request body of the search tracking event; Newtonsoft serializes it under the JsonProperty
 * names, with the timestamp passed through Iso8601DateTimeConverter.
 */
using System;
using Newtonsoft.Json;

namespace Lanmerio.Common.Recommendations.API.Requests;

/// <summary>
/// A search by phrase.
/// </summary>
public class SearchTrackingRequest
{
    [JsonProperty("searchPhrase")]
    public string SearchPhrase { get; set; }

    [JsonProperty("sessionId")]
    public string SessionId { get; set; }

    [JsonProperty("timestamp")]
    [JsonConverter(typeof(Iso8601DateTimeConverter))]
    public DateTime Timestamp { get; set; }
}
