/*
 * Resolves the payment success and failure base URLs for the current environment and builds
 * order-scoped URL templates from them. All values are computed once, in the constructor. The
 * doubled braces in the interpolation leave a literal {orderId} placeholder, so a base "B" becomes
 * "B?orderId={orderId}".
 */
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Networking;

namespace Lanmerio.Common.Ecom.Cart;

public class PaymentUrlHelper
{
	public PaymentUrlHelper(
		IEnvironmentManager environmentManager,
		CheckoutPaymentSuccessUrlProvider successUrlProvider,
		CheckoutPaymentFailureUrlProvider failureUrlProvider)
	{
		// Reads CurrentEnvironment only here, so a later change of environment is not reflected.
		ReturnUrlSubstring = successUrlProvider.BaseUrlForEnvironment(environmentManager.CurrentEnvironment);
		FailureUrlSubstring = failureUrlProvider.BaseUrlForEnvironment(environmentManager.CurrentEnvironment);
		ReturnUrl = $"{ReturnUrlSubstring}?orderId={{orderId}}";
		FailureUrl = $"{FailureUrlSubstring}?orderId={{orderId}}";
	}

	public string ReturnUrlSubstring { get; private set; }
	public string FailureUrlSubstring { get; private set; }
	public string ReturnUrl { get; private set; }
	public string FailureUrl { get; private set; }

	public CheckoutWebViewModel.Parameter GetParameter(string paymentUrl, params string[] orderIds)
	{
		// Passes the base substrings, not the templates, and params lets zero order ids through.
		return new CheckoutWebViewModel.Parameter(paymentUrl, ReturnUrlSubstring, FailureUrlSubstring, orderIds);
	}
}
