/*
 * Wrapper that reads the "profile" object into a ProfileInfo.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public sealed class ProfileInfoResult
{
    [JsonProperty("profile")]
    public ProfileInfo Profile { get; set; }
}
