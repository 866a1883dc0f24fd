/*
 * Answers device and app questions from the MAUI DeviceInfo, AppInfo and Preferences APIs. It
 * leaves the model name, app state, location, notification and IP checks to each platform
 * subclass. The identifier is created on its first read and then stored, so later reads return the
 * same value.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Lanmerio.Common.Common
{
	/// <summary>
	/// The platform-independent part of <see cref="IDeviceService"/>; each platform head adds the rest.
	/// </summary>
	public abstract class BaseDeviceService : IDeviceService
	{
		private const string UdidKey = "DeviceUdid";

		/// <summary>
		/// Made once per install and kept in the preferences.
		/// </summary>
		public string Udid
		{
			get
			{
				// An empty stored value is treated like a missing one, so a fresh GUID replaces
				// it.
				var udid = Preferences.Get(UdidKey, null);
				if (string.IsNullOrEmpty(udid))
				{
					udid = Guid.NewGuid().ToString();
					Preferences.Set(UdidKey, udid);
				}

				return udid;
			}
		}

		public virtual bool IsAndroid => DeviceInfo.Platform == DevicePlatform.Android;

		public bool IsiOS => DeviceInfo.Platform == DevicePlatform.iOS;

		public bool IsHuawei => string.Equals(DeviceInfo.Manufacturer, "HUAWEI", StringComparison.OrdinalIgnoreCase);

		public string BuildVersion => AppInfo.VersionString;

		public string BuildNumberAndOSVersion => $"{AppInfo.BuildString} {DeviceInfo.Platform} {DeviceInfo.VersionString}";

		/// <summary>
		/// Nests BuildNumberAndOSVersion in parentheses: version 1.2, build 45 on Android 13 gives
		/// "1.2 (45 Android 13), " followed by DeviceModel.
		/// </summary>
		public string AppVersionBuildNumberAndOSVersion => $"{AppInfo.VersionString} ({BuildNumberAndOSVersion}), {DeviceModel}";

		public abstract string DeviceModel { get; }

		public abstract Task<ApplicationState> GetApplicationState();

		public abstract Task<bool> IsLocationEnabled();

		public abstract Task<bool> NotificationsEnabled();

		protected abstract string GetIpAddress();
	}
}
