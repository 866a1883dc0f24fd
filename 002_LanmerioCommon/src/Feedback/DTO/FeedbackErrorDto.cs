using Newtonsoft.Json;

namespace Lanmerio.Common.Feedback.DTO;

/// <summary>
/// One validation error of the feedback service.
/// </summary>
public sealed class FeedbackErrorDto
{
    [JsonProperty("message")]
    public string Message { get; set; }
}
