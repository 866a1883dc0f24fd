/*
 * JSON shape of one shop entry; every field is optional except "applied", and Json.NET throws
 * during deserialization if "applied" is absent or null.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO;

public class AvailableShopsDto
{
    [JsonProperty("id")]
    public int? Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("address_string")]
    public string AddressString { get; set; }

    [JsonProperty("applied", Required = Required.Always)]
    public bool Applied { get; set; }

    [JsonProperty("qty")]
    public double? Qty { get; set; }

    [JsonProperty("working")]
    public string Working { get; set; }
}
