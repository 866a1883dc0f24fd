/*
 * Gets the device location through the MAUI Geolocation and Permissions APIs. A denied permission,
 * a missing fix or a thrown exception becomes a failed Result. GetLocation first checks or
 * requests the when-in-use permission, then asks for a fix with the given accuracy and timeout.
 */
using System;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Extensions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Addresses;

public class LocationProvider : ILocationProvider
{
    /// <summary>
    /// Used when the caller passes no timeout.
    /// </summary>
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

    public async Task<Result<Location, DomainError>> GetLocation(
        bool userRequested = true,
        GeolocationAccuracy accuracy = GeolocationAccuracy.Medium,
        TimeSpan? timeOut = null)
    {
        // Only a user-requested call may show the permission prompt; any other call just checks
        // the current status.
        var status = userRequested
            ? await GetPermissionAsync()
            : await PermissionExtensions.CheckAsyncSafe<Permissions.LocationWhenInUse>();

        if (status != PermissionStatus.Granted)
        {
            return Result.Failure<Location, DomainError>(new UnknownError { Message = "Location permission is not granted" });
        }

        try
        {
            // A null location becomes NoDataError, and an exception from the call becomes
            // UnknownError carrying its message.
            var location = await Geolocation.Default.GetLocationAsync(new GeolocationRequest(accuracy, timeOut ?? DefaultTimeout));

            return location == null
                ? Result.Failure<Location, DomainError>(new NoDataError { Message = "No location fix" })
                : Result.Success<Location, DomainError>(location);
        }
        catch (Exception e)
        {
            return Result.Failure<Location, DomainError>(new UnknownError { Message = e.Message });
        }
    }

    public async Task<PermissionStatus> GetPermissionAsync()
    {
        var status = await PermissionExtensions.CheckAsyncSafe<Permissions.LocationWhenInUse>();

        if (status == PermissionStatus.Granted)
        {
            return status;
        }

        try
        {
            // Asked only when the check did not return Granted. If the request throws, the status
            // from the check is returned, so callers always get a status.
            return await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
        }
        catch (Exception)
        {
            return status;
        }
    }
}
