using System.Threading.Tasks;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Common.Location
{
	/// <summary>
	/// Where the device is.
	/// </summary>
	public interface ILocationService
	{
		/// <summary>
		/// The device position, or null when it is not allowed or not known.
		/// </summary>
		Task<Microsoft.Maui.Devices.Sensors.Location> GetGeoPosition();

		/// <summary>
		/// The position used when the device gives none.
		/// </summary>
		Microsoft.Maui.Devices.Sensors.Location GetDefaultPosition();

		Microsoft.Maui.Devices.Sensors.Location GetMoscowLocation();
	}
}
