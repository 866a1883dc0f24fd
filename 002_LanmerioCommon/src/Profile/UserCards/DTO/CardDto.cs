/*
 * Maps one saved card from JSON. The tokenId field becomes Id, expiredCard is read through
 * JsonBoolConverter, and scheme is parsed by name into CardSchemeType. Every field except
 * description must be present.
 */
using Lanmerio.Common.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.Profile.UserCards.DTO;

public class CardDto
{
    [JsonProperty("tokenId", Required = Required.Always)]
    public int Id { get; set; }
    
    [JsonProperty("pan", Required = Required.Always)]
    public string Pan { get; set; } = null!;
    
    [JsonProperty("description", Required = Required.Default)]
    public string? Description { get; set; }
    
    [JsonProperty("expiredCard", Required = Required.Always)]
    [JsonConverter(typeof(JsonBoolConverter))]
    public bool IsExpired { get; set; }
    
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonProperty("scheme", Required = Required.Always)]
    public CardSchemeType Scheme { get; set; }
}
