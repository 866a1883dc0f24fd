namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Restarts the app from its first screen.
	/// </summary>
	public interface IRestartService
	{
		void Restart();
	}
}
