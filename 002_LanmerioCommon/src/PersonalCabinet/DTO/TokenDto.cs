/*
 * Base response extended with the token read from "access_token".
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class TokenDto : BasePersonalCabinetResponseDto
{
    [JsonProperty("access_token")]
    public string AccessToken { get; set; }
}
