/*
 * Holds the code and message read from JSON. FileStream is marked JsonIgnore, so it is never
 * serialized or deserialized and has to be assigned in code.
 */
using Newtonsoft.Json;
using System.IO;

namespace Lanmerio.Common.Cashback.Wallet.DTO
{
    public class PassiOSDTO
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string? Message { get; set; }

        [JsonIgnore]
        public Stream? FileStream { get; set; }
    }
}
