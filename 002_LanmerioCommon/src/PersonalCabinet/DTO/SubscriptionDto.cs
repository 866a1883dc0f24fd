using Lanmerio.Common.Recommendations.API;
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

/// <summary>
/// Id is nullable, unlike the other subscription DTOs.
/// </summary>
public class SubscriptionDto
{
    /// <summary>
    /// id подписки
    /// Обязательное целочисленное числовое значение, требуется для предоставления подписок
    /// </summary>
    [JsonProperty("id")]
    public int? Id { get; set; }

    /// <summary>
    /// Способы получения рассылки
    /// Допустимые значения "1", "2", "3"
    /// Целочисленное числовое значение, требуется для предоставления подписок
    /// </summary>
    [JsonProperty("commType")]
    public SubscriptionCommunicationDto CommunicationType { get; set; }

    /// <summary>
    /// Тип подписки
    /// Не удаляемый параметр
    /// Максимальное кол-во символов 10
    /// </summary>
    [JsonProperty("subscribeType")]
    public SubscriptionTypeDto Type { get; set; }

    /// <summary>
    /// Дата начала подписки
    /// Формат даты ISO-8601 date ("2021-05-30")
    /// </summary>
    [JsonProperty("dateStart")]
    [JsonConverter(typeof(Iso8601OffsetDateTimeConverter))]
    public DateTime StartDate { get; set; }

    /// <summary>
    /// Дата окончания подписки
    /// Формат даты ISO-8601 date ("2021-05-30")
    /// </summary>
    [JsonProperty("dateEnd")]
    [JsonConverter(typeof(Iso8601OffsetDateTimeConverter))]
    public DateTime? EndDate { get; set; }
}
