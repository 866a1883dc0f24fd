namespace Lanmerio.Common.Deeplinks;

/// <summary>
/// Screens a promotion can lead to; None stands for a name the app does not know.
/// </summary>
public enum DeeplinkType
{
	None,
	Category,
	Product,
	Authorization,
	Cart,
	Cashback,
	Catalog,
	InfoExchangeRefund,
	InfoPaymentDelivery,
	InfoFAQ,
	Profile,
	Selfscan,
	UserSubscriptions,
	Streams,
	GiftCards
}
