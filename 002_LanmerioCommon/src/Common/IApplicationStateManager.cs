namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Receives the app's foreground and background transitions from the platform and passes them
	/// on to every IApplicationStateObserver once started.
	/// </summary>
	public interface IApplicationStateManager
	{
		void Start();

		void OnResumed();

		void OnPaused();
	}
}
