/*
 * Holds shared input masks, lengths, retry timings and preference key names for the personal
 * cabinet screens.
 */
namespace Lanmerio.Common.PersonalCabinet;

public static class PersonalCabinetConstants
{
	public const string    CountryCode                  = "7";
	/// <summary>
	/// PhoneMask is built from this value once, when the type is initialized: "7" gives "+7" here
	/// and "+7 ([000]) [000]-[00]-[00]" there. Assigning PhonePrefix later therefore leaves
	/// PhoneMask unchanged.
	/// </summary>
	public static         string PhonePrefix           = $"+{CountryCode}";
	public static readonly string PhoneMask              = $"{PhonePrefix} ([000]) [000]-[00]-[00]";
	public static readonly string LoyaltyCardNumberMask  = "[0000] [0000] [0000] [0]";
    public const          string  CardMask               = "[0000] [0000] [0000] [0]";
    public const          string  CvvMask                = "[000]";
	public const          int     PinCodeLength          = 4;  
	public const          int     LoyaltyCardCvcLength   = 3;
	public const          string  DateMask               = "[00].[00].[00]";
	public const          string  DateTimeMask           = "[00].[00].[00], [00]:[00]";
	// The feedback form's date fields take the same input as the profile ones ("##.##.##" and
	// "##.##.##, ##:##" when sent).
	public const          string  DateFeedbackMask       = DateMask;
	public const          string  DateTimeFeedbackMask   = DateTimeMask;
	/// <summary>
	/// Retry timings are in seconds: 60 between PIN requests, and 900 once the retry count hits
	/// MaxPinGettingRetry, which is 5.
	/// </summary>
	public const          int     SecondsToRetryPinGetting = 60;
	public const          int     SecondsToRetryMaxRetryReached = 900;
	public const          int     MaxPinGettingRetry     = 5;
	public const          int     MinValidAge            = 18;
	/// <summary>
	/// These are storage key names, so each must stay distinct or two cached values would overwrite
	/// each other.
	/// </summary>
	public const          string  CachedPhoneKey          = "CachedPhone";
	public const          string  CachedEmailKey         = "CachedEmail";
	public const          string  CachedSignUpData       = "CachedSignUpData";
	public const          string  CachedNotificationsCount = "CachedNotificationsCount";
}
