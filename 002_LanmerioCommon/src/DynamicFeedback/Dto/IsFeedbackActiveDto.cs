/*
 * Reads the JSON flag that says whether feedback is active.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.DynamicFeedback.Dto;

public class IsFeedbackActiveDto
{
    [JsonProperty("active")]
    public bool IsActive { get; set; }
}
