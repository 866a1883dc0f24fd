/*
 * Wrapper that holds only the "logout" status string of a response.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class LogoutResult
{
    [JsonProperty("logout")]
    public string Logout { get; set; }
}
