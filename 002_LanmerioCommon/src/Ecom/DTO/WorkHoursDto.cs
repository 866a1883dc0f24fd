/*
 * Holds a pair of opening and closing times, both bound as JSON strings.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class WorkHoursDto
    {
        [JsonProperty("open")] public string? Open { get; set; }

        [JsonProperty("close")] public string? Close { get; set; }
    }
}
