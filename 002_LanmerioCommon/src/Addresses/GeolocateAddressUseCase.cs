/*
 * Reverse-geocodes the device position. It gets a location from ILocationProvider and asks the
 * suggestions API for the single closest address within 100 meters. That address is then mapped to
 * a DeliveryAddress. A failure at any step comes back as a DomainError in the Result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Networking;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Addresses;

/// <summary>
/// Turns the device position into the nearest known address.
/// </summary>
public class GeolocateAddressUseCase
{
    private const int SearchRadiusMeters = 100;

    private readonly ILocationProvider _locationProvider;
    private readonly IAddressSuggestionsApi _api;
    private readonly IRequestExecutor _requestExecutor;

    public GeolocateAddressUseCase(ILocationProvider locationProvider, IAddressSuggestionsApi api, IRequestExecutor requestExecutor)
    {
        _locationProvider = locationProvider;
        _api = api;
        _requestExecutor = requestExecutor;
    }

    /// <summary>
    /// Defaults to High accuracy, unlike the provider's own Medium default, then hands the outcome
    /// to the other overload.
    /// </summary>
    public async Task<Result<DeliveryAddress, DomainError>> Execute(
        bool userRequested = true,
        GeolocationAccuracy accuracy = GeolocationAccuracy.High,
        TimeSpan? timeout = null)
    {
        var locationResult = await _locationProvider.GetLocation(userRequested, accuracy, timeout);

        return await Execute(locationResult);
    }

    /// <summary>
    /// Also usable with a location obtained elsewhere. A failed location is passed on with its
    /// error unchanged, and no request is made.
    /// </summary>
    public async Task<Result<DeliveryAddress, DomainError>> Execute(Result<Location, DomainError> locationResult)
    {
        if (locationResult.IsFailure)
        {
            return Result.Failure<DeliveryAddress, DomainError>(locationResult.Error);
        }

        var location = locationResult.Value;
        // The location's doubles are narrowed to float for the API. Count 1 asks for one
        // suggestion within SearchRadiusMeters.
        var response = await _requestExecutor.Execute(ct => _api.Geolocate(
            (float)location.Latitude, (float)location.Longitude, 1, SearchRadiusMeters, ct));

        if (response.IsFailure)
        {
            return Result.Failure<DeliveryAddress, DomainError>(response.Error.ToBaseDomainError());
        }

        var address = response.Value.Suggestions?.FirstOrDefault();

        // A null or empty suggestion list yields NoDataError instead of an address.
        return address == null
            ? Result.Failure<DeliveryAddress, DomainError>(new NoDataError())
            : Result.Success<DeliveryAddress, DomainError>(address.ToAddress());
    }
}
