using Newtonsoft.Json;

namespace Lanmerio.Common.Feedback.DTO;

/// <summary>
///     Ответ от сервера
/// </summary>
public sealed class FeedbackResponseDto
{
    /// <summary>
    ///     Описание ошибки валидации
    /// </summary>
    [JsonProperty("non_field_errors")]
    public FeedbackErrorDto[] Errors { get; set; }
}
