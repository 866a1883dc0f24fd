/*
 * Maps raw subscription titles and numeric channel ids to fixed strings. Every mapping ends in a
 * fallback, so unknown input never throws.
 */
namespace Lanmerio.Common.Profile;

public static class SubscriptionNamesConverter
{
    public static string GetDisplayName(string typeName) => typeName switch
    {
        "e-mail" => "E-mail",
        "mobile_push" => "Push-уведомления",
        "sms" => "СМС-сообщения",
        "e-receipt" => "Получать электронные чеки",
        "email_polls" => "Участвовать в опросах",
        _ => "Неизвестная подписка"
    };

    /// <summary>
    /// Only email_polls maps to "polls". Every other title, including null, yields "market".
    /// </summary>
    public static string GetTopic(string title) => title == "email_polls"
        ? "polls"
        : "market";

    /// <summary>
    /// Ids 1 and 7 both yield "Email". Any unlisted id yields the unknown-type string.
    /// </summary>
    public static string FromCMDToMindboxSubscriptionCommType(int id) => id switch
    {
        1 => "Email",
        3 => "Mobilepush",
        6 => "SMS",
        7 => "Email",
        _ => "UnknownCommunicationType"
    };
}
