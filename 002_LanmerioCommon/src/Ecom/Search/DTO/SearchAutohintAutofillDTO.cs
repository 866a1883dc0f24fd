/*
 * One completion hint, read from the JSON fields text and fullText.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Search.DTO;

public class SearchAutohintAutofillDTO
{
    [JsonProperty("text")]
    public string Text { get; set; }

    [JsonProperty("fullText")]
    public string FullText { get; set; }
}
