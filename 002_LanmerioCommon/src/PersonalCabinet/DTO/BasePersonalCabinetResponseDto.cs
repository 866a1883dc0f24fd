/*
 * Base shape of personal-cabinet responses: a numeric error code and a message, read from "error"
 * and "Msg".
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class BasePersonalCabinetResponseDto
{
    [JsonProperty("error")]
    public int Error { get; set; }

    [JsonProperty("Msg")]
    public string Message { get; set; }
}
