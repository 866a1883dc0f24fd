/*
 * Signs the user out, either directly or as a request after a token failure.
 */
namespace Lanmerio.Common.Common
{
	public interface ILogoutService
	{
		void Logout();

		void RequestForLogoutDueTokenFailure();
	}
}
