/*
 * Account-creation response that inherits the access token and base error fields and adds the
 * created profile.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class CreateNewAccountResponseDto : TokenDto
{
    [JsonProperty("profile")]
    public ProfileDto Profile { get; set; }
}
