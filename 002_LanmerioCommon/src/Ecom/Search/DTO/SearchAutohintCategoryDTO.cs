/*
 * A category suggested for the typed query, read from JSON id, code and name.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Search.DTO;

public class SearchAutohintCategoryDTO
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("code")]
    public string Code { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
}
