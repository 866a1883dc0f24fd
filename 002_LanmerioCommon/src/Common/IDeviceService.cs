using System.Threading.Tasks;

namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Facts about the device and the installed app.
	/// </summary>
	public interface IDeviceService
	{
		string Udid { get; }

		bool IsAndroid { get; }

		bool IsiOS { get; }

		bool IsHuawei { get; }

		string BuildVersion { get; }

		string BuildNumberAndOSVersion { get; }

		string AppVersionBuildNumberAndOSVersion { get; }

		Task<bool> NotificationsEnabled();
	}
}
