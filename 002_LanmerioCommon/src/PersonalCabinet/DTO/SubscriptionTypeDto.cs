using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class SubscriptionTypeDto
{
    /// <summary>
    /// Тип подписки
    /// Не удаляемый параметр
    /// Максимальное кол-во символов 10
    /// </summary> 
    [JsonProperty("id")]
    public int Id { get; set; }

    /// <summary>
    /// Display name of the subscription type.
    /// </summary>
    [JsonProperty("subscribe_name")]
    public string Title { get; set; }
}
