/*
 * JSON shapes for an FAQ response: a named group with an id and a list of entries, where each
 * entry holds an id, a question and an answer. JsonProperty attributes map the lowercase JSON keys
 * to these properties.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.InfoPages.DTO;

public class FAQResponseDto
{
    public FAQResponseDto(int id, string name, List<FAQEntryDto> entries)
    {
        Id = id;
        Name = name;
        Entries = entries;
    }

    [JsonProperty("id")]
    public int Id { get; set; }
    
    [JsonProperty("name")]
    public string Name { get; set; } = null!;
    
    [JsonProperty("entries")]
    public List<FAQEntryDto> Entries { get; set; } = null!;
}

public class FAQEntryDto
{
    public FAQEntryDto(int id, string question, string answer)
    {
        Id = id;
        Question = question;
        Answer = answer;
    }

    [JsonProperty("id")]
    public int Id { get; set; }
    
    [JsonProperty("question")]
    public string Question { get; set; } = null!;
    
    [JsonProperty("answer")]
    public string Answer { get; set; } = null!;
}
