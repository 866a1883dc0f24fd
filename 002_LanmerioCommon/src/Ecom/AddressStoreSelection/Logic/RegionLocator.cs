/*
 * Turns a geolocated address into the index of its region in the selected receiving method's city
 * list. Both GetSelectedRegionPosition overloads resolve an address through the geolocation use
 * case. They match the address's region GUID, as a string, against each city's FiasId, and return
 * null when geolocation fails or no city matches. The matched city is kept in _geoCity, so
 * NeedToEmptyAddress answers from whichever lookup ran last.
 */
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Extensions;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Ecom.AddressStoreSelection.Logic;

public class RegionLocator
{
    private GeolocateAddressUseCase _geolocateAddressUseCase;
    private IEcomContext _ecomContext;
    private IAddressContext _addressContext;
    /// <summary>
    /// Set by each lookup that gets a successful address: to the matched city, or to null when none
    /// matches. A failed geolocation leaves the previous value in place.
    /// </summary>
    private City? _geoCity;

    public RegionLocator(GeolocateAddressUseCase geolocateAddressUseCase, IEcomContext ecomContext, IAddressContext addressContext)
    {
        _geolocateAddressUseCase = geolocateAddressUseCase;
        _ecomContext = ecomContext;
        _addressContext = addressContext;
    }

    public async Task<int?> GetSelectedRegionPosition(Result<DeliveryAddress, DomainError>? addressResult = default, bool askPermission = true, GeolocationAccuracy geolocationAccuracy = GeolocationAccuracy.High, TimeSpan? timeout = null)
    {
        // A result passed in by the caller skips geolocation. Only a null argument makes the use
        // case run, using the permission, accuracy and timeout arguments.
        addressResult ??= await _geolocateAddressUseCase.Execute(askPermission, geolocationAccuracy, timeout);
        if (addressResult.Value.IsFailure)
        {
            return null;
        }

        _geoCity = _addressContext.SelectedReceivingMethod.AllCities.FirstOrDefault(x => x.FiasId == addressResult.Value.Value.RegionGuid.ToString());
        if (_geoCity == null)
        {
            return null;
        }

        // The index is taken in the same AllCities list that was searched. For example, a match on
        // the third city returns 2.
        var position = _addressContext.SelectedReceivingMethod.AllCities.IndexOf(_geoCity);

        return position;
    }

    public async Task<int?> GetSelectedRegionPosition(Result<Location, DomainError> locationResult)
    {
        var addressResult = await _geolocateAddressUseCase.Execute(locationResult);

        if (addressResult.IsFailure)
        {
            return null;
        }

        _geoCity = _addressContext.SelectedReceivingMethod.AllCities.FirstOrDefault(x => x.FiasId == addressResult.Value.RegionGuid.ToString());
        if (_geoCity == null)
        {
            return null;
        }

        var position = _addressContext.SelectedReceivingMethod.AllCities.IndexOf(_geoCity);

        return position;
    }

    public bool NeedToEmptyAddress(ReceivingMethod receivingMethod)
    {
        if (receivingMethod.IsDelivery())
        {
            // With no delivery address and no matched city, both sides are null and the result is
            // false. With a delivery address but no matched city, the result is true.
            return _ecomContext.DeliveryAddress?.RegionGuid.ToString() != (_geoCity?.FiasId);
        }

        return false;
    }
}
