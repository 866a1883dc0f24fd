/*
 * Holds one entry of a response's non_field_errors list, with a code and a message read from JSON
 * keys of the same names.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.InfoPages.DTO;

public class InfoResponseError
{
    public InfoResponseError(string code, string message)
    {
        Code = code;
        Message = message;
    }
    
    [JsonProperty("code")]
    public string Code { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }
}
