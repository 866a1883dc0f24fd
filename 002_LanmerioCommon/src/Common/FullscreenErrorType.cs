/*
 * Kind of full-screen error that ShowCommonError displays; UnknownError is its default.
 */
namespace Lanmerio.Common.Common
{
	public enum FullscreenErrorType
	{
		UnknownError,
		Retry,
		IncorrectAddress
	}
}
