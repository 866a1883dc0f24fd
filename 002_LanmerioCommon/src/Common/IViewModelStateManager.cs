/*
 * Entry point through which a starting ScreenViewModel is reported via Started.
 */
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Common
{
	public interface IViewModelStateManager
	{
		void Started(ScreenViewModel vm);
	}
}
