/*
 * Request body for the token call, with username and password nested under data.attributes using
 * the JSON names in the attributes.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Analytics.Loymax.DTO.Request;

public class LoymaxTokenRequestDto
{
    [JsonProperty("data")]
    public Data Data { get; set; }
}

public class Data
{
    [JsonProperty("attributes")]
    public Attributes Attributes { get; set; }
}

public class Attributes
{
    [JsonProperty("username")]
    public string Username { get; set; }

    [JsonProperty("password")]
    public string Password { get; set; }
}
