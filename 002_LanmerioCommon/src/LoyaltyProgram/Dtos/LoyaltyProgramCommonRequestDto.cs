/*
 * Common request fields, an access token and a source, written under camelCase keys.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class LoyaltyProgramCommonRequestDto
    {
        [JsonProperty("accessToken")] public string AccessToken { get; set; }
        [JsonProperty("source")] public string Source { get; set; }
    }
}
