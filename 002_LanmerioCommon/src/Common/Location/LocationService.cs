/*
 * Reads the device position through MAUI Geolocation only when in-use location permission is
 * granted. A missing permission or any exception from the lookup becomes null, and the default
 * position is a fixed pair of coordinates.
 */
using System;
using System.Threading.Tasks;
using Lanmerio.Common.Extensions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Common.Location
{
	public class LocationService : ILocationService
	{
		public async Task<Microsoft.Maui.Devices.Sensors.Location> GetGeoPosition()
		{
			if (await PermissionExtensions.CheckAsyncSafe<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
			{
				return null;
			}

			try
			{
				// A new GeolocationRequest uses the library's default accuracy and timeout.
				return await Geolocation.Default.GetLocationAsync(new GeolocationRequest());
			}
			catch (Exception)
			{
				return null;
			}
		}

		public Microsoft.Maui.Devices.Sensors.Location GetDefaultPosition() => GetMoscowLocation();

		/// <summary>
		/// The centre of Moscow.
		/// </summary>
		public Microsoft.Maui.Devices.Sensors.Location GetMoscowLocation() => new Microsoft.Maui.Devices.Sensors.Location(55.7558, 37.6173);
	}
}
