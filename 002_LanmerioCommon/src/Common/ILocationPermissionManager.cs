/*
 * Asks for background location access and returns the resulting permission status.
 */
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.Common
{
	public interface ILocationPermissionManager
	{
		Task<PermissionStatus> RequestBackgroundPermission();
	}
}
