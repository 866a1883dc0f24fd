using Newtonsoft.Json;

namespace Lanmerio.Common.Recommendations.API.Requests;

/// <summary>
/// One event of a batch upload: its type (e.g. "order") and its own request body.
/// </summary>
public class BatchItemRequest
{
    public BatchItemRequest(string eventType, object data)
    {
        EventType = eventType;
        Data = data;
    }

    [JsonProperty("eventType")]
    public string EventType { get; }

    [JsonProperty("data")]
    public object Data { get; }
}
