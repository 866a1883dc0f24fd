/*
 * Holds a JSON response with a numeric code, an optional message and an add_url value, matched by
 * Newtonsoft through the snake_case names in the attributes.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Cashback.Wallet.DTO
{
    public class PassAndroidDTO
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string? Message { get; set; }

        [JsonProperty("add_url")]
        public string? AddUrl { get; set; }
    }
}
