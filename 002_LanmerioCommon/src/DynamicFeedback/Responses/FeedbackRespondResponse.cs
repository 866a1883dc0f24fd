/*
 * Reads the reply to a feedback submission: a case number, a description and an informer text.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.DynamicFeedback.Responses;

public class FeedbackRespondResponse
{
    [JsonProperty("case_number")]
    public string CaseNumber { get; set; }
    
    [JsonProperty("description")]
    public string Description { get; set; }
    
    [JsonProperty("informer_text")]
    public string InformerText { get; set; }
}
