/*
 * Common fields of every tracking event, written by Newtonsoft.Json under the names in the
 * attributes. GetBaseEventDTO fills them all.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Analytics.Digenetica.DTO;

internal class BaseEventDTO
{
    [JsonProperty("eventType")]
    public string EventType { get; set; }
    
    [JsonProperty("sessionId")]
    public string SessionId { get; set; }
    
    /// <summary>
    /// Null when no profile is loaded.
    /// </summary>
    [JsonProperty("userId")]
    public string? UserId { get; set; }
    
    [JsonProperty("apiKey")]
    public string ApiKey { get; set; }
    
    [JsonProperty("userGUID")]
    public string UserGUID { get; set; }
    
    [JsonProperty("regionId")]
    public string RegionId { get; set; }
    
    [JsonProperty("channel")]
    public string Channel { get; set; }
    
}
