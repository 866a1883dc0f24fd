/*
 * Error and message pair from a checkout response; the error code arrives under the JSON key
 * "errorCode".
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class BaseCheckoutResponseDto
    {
        [JsonProperty("errorCode")]
        public string Error { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
