/*
 * Password-recovery response that adds a success flag to the base error fields.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class RecoverPasswordResponseDto : BasePersonalCabinetResponseDto
{
    [JsonProperty("success")]
    public bool Success { get; set; }
}
