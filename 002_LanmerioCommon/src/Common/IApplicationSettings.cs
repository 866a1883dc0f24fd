namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Settings kept on the device between runs.
	/// </summary>
	public interface IApplicationSettings
	{
		bool IsLocationDialogShown { get; set; }
	}
}
