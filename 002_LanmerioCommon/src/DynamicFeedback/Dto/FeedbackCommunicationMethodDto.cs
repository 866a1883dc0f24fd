/*
 * Holds one communication method read from JSON: its id, numeric code and name.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.DynamicFeedback.Dto;

public class FeedbackCommunicationMethodDto
{
    [JsonProperty("id")]
    public int Id { get; set; }
    
    [JsonProperty("code")]
    public int Code { get; set; }
    
    [JsonProperty("name")]
    public string Name { get; set; }
}
