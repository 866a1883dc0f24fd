namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Told when the app starts, comes to the foreground and goes to the background.
	/// </summary>
	public interface IApplicationStateObserver
	{
		void Start();

		void OnResumed();

		void OnPaused();
	}
}
