/*
 * Response that tells whether a password exists, through the "isExist" flag.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class PasswordExistResponseDto : BasePersonalCabinetResponseDto
{
    [JsonProperty("isExist")]
    public bool IsExists { get; set; }
}
