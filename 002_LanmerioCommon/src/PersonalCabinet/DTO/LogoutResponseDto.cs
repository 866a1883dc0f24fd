/*
 * Logout response built from a status string. The status is serialized under "logout" next to the
 * inherited error fields.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class LogoutResponseDto : BasePersonalCabinetResponseDto
{
    public LogoutResponseDto(string logoutStatus)
    {
        LogoutStatus = logoutStatus;
    }

    [JsonProperty("logout")]
    public string LogoutStatus { get; set; }
}
