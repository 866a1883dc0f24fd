/*
 * JSON form of one filter redirect pair, listed in ProductFilterResponseDto.RequiredRedirectFor.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class RequestRedirectDto
    {
        [JsonProperty("redirectFrom")]
        public string RedirectFrom { get; set; }

        [JsonProperty("redirectTo")]
        public string RedirectTo { get; set; }
    }
}
