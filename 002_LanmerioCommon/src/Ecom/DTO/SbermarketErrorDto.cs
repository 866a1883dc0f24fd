/*
 * One error entry with a string code and an optional array of data strings.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {
    
    public class SbermarketErrorDto {

        [JsonProperty("code")]
        public string? Code { get; set; }

        [JsonProperty("data")]
        public string[]? Data { get; set; }

    }

}
