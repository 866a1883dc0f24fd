using System;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Addresses;

/// <summary>
/// The device's position; a missing permission or fix is a failure, never an exception.
/// </summary>
public interface ILocationProvider
{
    /// <summary>
    /// When userRequested is true a missing permission is asked for; otherwise it only fails.
    /// </summary>
    Task<Result<Location, DomainError>> GetLocation(
        bool userRequested = true,
        GeolocationAccuracy accuracy = GeolocationAccuracy.Medium,
        TimeSpan? timeOut = null);

    Task<PermissionStatus> GetPermissionAsync();
}
