/*
 * Shape of the token response: data.attributes carries the access token and the user, and errors
 * lists status and title entries. Data and Attributes have the same names as the request types but
 * live in another namespace, so code that uses both must qualify them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Analytics.Loymax.DTO.Response;

public class LoymaxTokenResponseDto
{
    [JsonProperty("data")]
    public Data Data { get; set; }

    [JsonProperty("errors")]
    public List<Error> Errors { get; set; }
}

public class Data
{
    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("attributes")]
    public Attributes Attributes { get; set; }
}

public class Attributes
{
    [JsonProperty("access_token")]
    public string AccessToken { get; set; }

    [JsonProperty("user")]
    public User User { get; set; }
}

public class User
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("email")]
    public string Email { get; set; }
}

public class Error
{
    [JsonProperty("status")]
    public long? Status { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }
}
