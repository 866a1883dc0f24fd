/*
 * Common envelope of processing responses: a numeric code and a message, both required, so
 * deserialization throws when either is missing.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.UserCards.DTO;

public class BaseProcessingResponseDto
{
    [JsonProperty("code", Required = Required.Always)]
    public int Code { get; set; }
    
    [JsonProperty("message", Required = Required.Always)]
    public string Message { get; set; } = null!;
}
