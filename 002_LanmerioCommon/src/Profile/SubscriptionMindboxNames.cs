namespace Lanmerio.Common.Profile;

/// <summary>
/// Коллекция типов подписок для сервера Минбокс
/// </summary>
public static class SubscriptionMindboxNames
{
    /// <summary>
    /// Email and EmailPolls both map to "Email", so a server name cannot be mapped back to a single
    /// type. There is no EReceipt entry.
    /// </summary>
    public const string Email       = "Email";
    public const string MobilePush  = "Mobilepush";
    public const string Sms         = "SMS";
    public const string EmailPolls  = "Email";
    public const string Unknown     = "UnknownCommunicationType";
}
