/*
 * Subscription type keys, one for each display label except Unknown.
 */
namespace Lanmerio.Common.Profile;

/// <summary>
/// Коллекция типов подписок
/// </summary>
public static class SubscriptionTypeNames
{
    public const string Email       = "e-mail";
    public const string MobilePush  = "mobile_push";
    public const string Sms         = "sms";
    public const string EReceipt    = "e-receipt";
    public const string EmailPolls  = "email_polls";
}
