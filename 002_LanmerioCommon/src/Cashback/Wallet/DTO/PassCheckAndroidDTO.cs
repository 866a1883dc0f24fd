/*
 * Holds a JSON response with a code, an optional message and a can_add flag. The flag reads as
 * false when the field is absent.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Cashback.Wallet.DTO
{
    public class PassCheckAndroidDTO
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string? Message { get; set; }

        [JsonProperty("can_add")]
        public bool CanAdd { get; set; }
    }
}
