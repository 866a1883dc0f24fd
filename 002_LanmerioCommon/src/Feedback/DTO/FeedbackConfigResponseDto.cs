/*
 * Feedback configuration sent by the server: the category and city lists, bound from the
 * categories and cities JSON fields.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Feedback.DTO;

/// <summary>
/// Ответ от сервера
/// </summary>
public sealed class FeedbackConfigResponseDto
{
    public FeedbackConfigResponseDto(FeedbackCategory[] categories, FeedbackCity[] cities)
    {
        Categories = categories;
        Cities = cities;
    }

    [JsonProperty("categories")]
    public FeedbackCategory[] Categories { get; set; }

    [JsonProperty("cities")]
    public FeedbackCity[] Cities { get; set; }
}
