/*
 * One filter of a search answer: name, code, type, sort value, optional bounds, an optional
 * disabled flag and its options. StringEnumConverter reads Type from strings such as multi_check
 * through the EnumMember values of SearchFilterType.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.Ecom.Search.DTO;

public class SearchResultFilterDTO
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("code")]
    public string Code { get; set; }

    [JsonProperty("type")]
    [JsonConverter(typeof(StringEnumConverter))]
    public SearchFilterType Type { get; set; }

    [JsonProperty("sort")]
    public int Sort { get; set; }

    [JsonProperty("min")]
    public int? Min { get; set; }

    [JsonProperty("max")]
    public int? Max { get; set; }

    [JsonProperty("disabled")]
    public bool? Disabled { get; set; }

    [JsonProperty("items")]
    public List<SearchResultFilterItemDTO> Items { get; set; }
}
