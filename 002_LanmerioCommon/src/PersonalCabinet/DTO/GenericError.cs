/*
 * Standalone error payload with the same "error" and "Msg" keys as the base response.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class GenericError
{
    [JsonProperty("error")]
    public int Error { get; set; }

    [JsonProperty("Msg")]
    public string Message { get; set; }
}
