/*
 * Holds a recipient's name with an optional phone and email, read from the name, phone and email
 * keys.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Orders.Dto;

public class RecieverDto
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("phone")]
    public string? Phone { get; set; }

    [JsonProperty("email")]
    public string? Email { get; set; }
}
