using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Search.DTO;

/// <summary>
/// Hints for a query being typed: the corrected query, popular queries, completions and
/// categories.
/// </summary>
public class SearchAutohintsResultDTO
{
    [JsonProperty("data")]
    public SearchAutohintsDataDTO Data { get; set; }
}
