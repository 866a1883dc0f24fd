/*
 * Email and password pair, serialized as the body of the account-check request.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class CheckAccountRequestDto
{
    [JsonProperty("email")]
    public string Email { get; set; }

    [JsonProperty("password")]
    public string Password { get; set; }
}
