/*
 * Russian display labels for subscription types, plus a fallback label for unknown ones.
 */
namespace Lanmerio.Common.Profile;

/// <summary>
/// Коллекция отображаемых имен подписок
/// </summary>
public static class SubscriptionDisplayNames
{
    public const string Email       = "E-mail"; 
    /// <summary>
    /// Shown for the mobile_push type key.
    /// </summary>
    public const string MobilePush  = "Push-уведомления"; 
    public const string Sms         = "СМС-сообщения"; 
    public const string EReceipt    = "Получать электронные чеки"; 
    public const string EmailPolls  = "Участвовать в опросах"; 
    /// <summary>
    /// The only label here without a matching type key.
    /// </summary>
    public const string Unknown     = "Неизвестная подписка"; 
}
