/*
 * Token-validation response carrying the boolean "validate" result.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class ValidateTokenDto : BasePersonalCabinetResponseDto
{
    [JsonProperty("validate")]
    public bool Validate { get; set; }
}
