/*
 * Server reply for a feedback attachment, mapped from snake_case JSON fields with Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Feedback.DTO;

public sealed class FeedbackAttachmentResponseDto
{
    /// <summary>
    /// The constructor leaves Errors unset; it stays null unless the JSON carries non_field_errors,
    /// which ToFeedbackAttachmentError reads.
    /// </summary>
    public FeedbackAttachmentResponseDto(int id, string contentType, string file)
    {
        Id = id;
        ContentType = contentType;
        File = file;
    }
	
    [JsonProperty("id")]
    public int Id { get; set; }
	
    [JsonProperty("content_type")]
    public string ContentType { get; set; }
	
    [JsonProperty("file")]
    public string File { get; set; }
    
    /// <summary>
    ///     Описание ошибки валидации
    /// </summary>
    [JsonProperty("non_field_errors")]
    public FeedbackErrorDto[] Errors { get; set; }
}
