/*
 * Phone-check response that adds a numeric result and its message to the base error fields.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class CheckPhoneDto : BasePersonalCabinetResponseDto
{
    [JsonProperty("result")]
    public int Result { get; set; }

    [JsonProperty("resultmessage")]
    public string ResultMessage { get; set; }
}
