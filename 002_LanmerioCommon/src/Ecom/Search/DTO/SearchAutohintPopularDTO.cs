/*
 * A popular query and its count, read from JSON text and amount.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Search.DTO;

public class SearchAutohintPopularDTO
{
    [JsonProperty("text")]
    public string Text { get; set; }

    [JsonProperty("amount")]
    public int Amount { get; set; }
}
