using Lanmerio.Common.Base;

namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Told by the <see cref="IViewModelStateManager"/> of every screen that starts.
	/// </summary>
	public interface IViewModelStateObserver
	{
		void OnViewModelStarted(ScreenViewModel vm);
	}
}
