/*
 * One option of a search filter: its name and code, a disabled flag and a number read from the
 * JSON field counter.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Search.DTO;

public class SearchResultFilterItemDTO
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("code")]
    public string Code { get; set; }

    [JsonProperty("disabled")]
    public bool Disabled { get; set; }

    [JsonProperty("counter")]
    public int Counter { get; set; }
}
