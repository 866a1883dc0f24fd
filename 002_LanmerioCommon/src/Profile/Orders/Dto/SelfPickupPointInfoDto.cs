/*
 * Maps pickup point info: the text key becomes Description and schema becomes ImageId, while
 * position defaults to zero when absent.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Orders.Dto;

public class SelfPickupPointInfoDto
{
    [JsonProperty("text")]
    public string? Description { get; set; }

    [JsonProperty("schema")]
    public int? ImageId { get; set; }
    
    [JsonProperty("position")]
    public int Position { get; set; }
}
