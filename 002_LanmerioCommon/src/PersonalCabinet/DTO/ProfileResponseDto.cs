/*
 * Profile response that adds a ProfileDto to the base error fields.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class ProfileResponseDto : BasePersonalCabinetResponseDto
{
    [JsonProperty("profile")]
    public ProfileDto Profile { get; set; }
}
