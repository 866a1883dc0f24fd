/*
 * The body of a hints answer: the query, its correction and three hint lists. The lists start
 * empty, so a reply that omits a list leaves it empty instead of null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Search.DTO;

public class SearchAutohintsDataDTO
{
    [JsonProperty("query")]
    public string Query { get; set; }

    [JsonProperty("correction")]
    public string Correction { get; set; }

    [JsonProperty("populars")]
    public List<SearchAutohintPopularDTO> Populars { get; set; } = new();

    [JsonProperty("autofills")]
    public List<SearchAutohintAutofillDTO> Autofills { get; set; } = new();

    [JsonProperty("categories")]
    public List<SearchAutohintCategoryDTO> Categories { get; set; } = new();
}
