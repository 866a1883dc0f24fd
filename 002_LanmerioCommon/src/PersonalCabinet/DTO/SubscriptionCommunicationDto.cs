using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

/// <summary>
/// The "communication" value is read into Title.
/// </summary>
public class SubscriptionCommunicationDto
{
    /// <summary>
    /// id подписки
    /// Обязательное целочисленное числовое значение, требуется для предоставления подписок
    /// </summary>
    [JsonProperty("id")]
    public int Id { get; set; }

    /// <summary>
    /// Способы получения рассылки
    /// Допустимые значения "1", "2", "3"
    /// Целочисленное числовое значение, требуется для предоставления подписок
    /// </summary>
    [JsonProperty("communication")]
    public string Title { get; set; }
}
