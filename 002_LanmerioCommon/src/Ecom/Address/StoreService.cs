/*
 * Wraps the store API in async calls that return Result values. Regions are loaded as City
 * objects, and shops are then mapped to Store objects only when their region id matches a loaded
 * city; shops with no matching city are dropped. Every public method that needs cities calls
 * Cities first and returns its failure unchanged before making the shop request. Calls go through
 * the request executor, using ExecuteWithToken for the user-specific ones, and transport errors
 * are converted with ToBaseDomainError.
 */
namespace Lanmerio.Common.Ecom.Address;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Addresses;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Devices.Sensors;

public class StoreService:IStoreService
{
    private readonly IRequestExecutor  _requestExecutor;

    private readonly IStoreApi _storeApi;
    private readonly ILogService _logService;
    private readonly IDeviceService _deviceService;
    private readonly ILocationProvider _locationProvider;

    public StoreService(IStoreApi storeApi, IDeviceService deviceService, IRequestExecutor requestExecutor, ILogService logService, ILocationProvider locationProvider)
    {
        _storeApi = storeApi;
        _logService = logService;
        _deviceService = deviceService;
        _requestExecutor = requestExecutor;
        _locationProvider = locationProvider;
    }

    /// <summary>
    /// The platform string sent is "android" when IsAndroid is true and "ios" otherwise. An empty
    /// region list is treated as an ApiContractError rather than an empty success. A missing
    /// childRegions list becomes an empty list, and each FiasId is stored as a string.
    /// </summary>
    public async Task<Result<IEnumerable<City>, DomainError>> Cities()
    {
        return (await _requestExecutor.Execute(
                    (CancellationToken t) => _storeApi.Regions(_deviceService.IsAndroid ? "android" : "ios", t)
                ).ConfigureAwait(false))
            .Ensure(dto => dto.Regions.Any(), new ApiContractError())
            .Map(response => response.Regions.Select(dto =>
                new City(dto.Id, dto.FiasId.ToString(), dto.Name, dto.Default, dto.childRegions?.Select(x => x.FiasId.ToString()).ToList() ?? new List<string>(), dto.InLoyalty)),
                error => error.ToBaseDomainError()
            );
    }

    /// <summary>
    /// When coordinate is null, null latitude and longitude are passed to the shop request. An
    /// empty shop list fails with ApiContractError. The final Map orders the groups to follow the
    /// city order from Cities, and WhereNotNull leaves out cities that have no shops.
    /// </summary>
    public async Task<Result<IEnumerable<IGrouping<City, Store>>, DomainError>> AllCityShops(Location coordinate = null)
    {
        var citiesResult = await Cities().ConfigureAwait(false);

        if (citiesResult.IsFailure)
        {
            return Result.Failure<IEnumerable<IGrouping<City, Store>>, DomainError>(citiesResult.Error);
        }

        return (await _requestExecutor.Execute(
                    (CancellationToken t) =>  _storeApi.Shops(coordinate?.Latitude, coordinate?.Longitude, t)
                ).ConfigureAwait(false))
            .Ensure(dto => dto.Shops.Count > 0, new ApiContractError())
            .Map(response => response.Shops
                .SelectNotNull(dto =>
                {
                    // This is a linear search for every shop, and if two cities share an EcomId
                    // the first one wins. Returning null here makes SelectNotNull skip the shop.
                    var city = citiesResult.Value.FirstOrDefault(c => c.EcomId == dto.RegionId);

                    if (city == null)
                    {
                        return null;
                    }

                    return ShopDtoMapper.ToStoreModel(dto, city, _logService);
                }).GroupBy(s => s.City).ToList(),
                error => error.ToBaseDomainError()
            ).Map<List<IGrouping<City, Store>>, IEnumerable<IGrouping<City, Store>>, DomainError>(citiesWithStores =>
                citiesResult.Value
                .Select(city => citiesWithStores
                .FirstOrDefault(x => x.Key.EcomId == city.EcomId)).WhereNotNull());
    }

    /// <summary>
    /// Maps the requested method to a numeric code only when the store supports it, and otherwise
    /// falls back to the default. For example, a Pickup request for a store without store pickup
    /// but with delivery falls through and yields 1.
    /// </summary>
    private int GetDeliveryMethod(Store store, ReceivingMethod receivingMethod)
    {
        return receivingMethod switch
        {
            ReceivingMethod.CarPickup => store.HasCarPickup ? 3 : GetDefaultDeliveryMethod(store),
            ReceivingMethod.Pickup => store.HasStorePickUp ? 2 : GetDefaultDeliveryMethod(store),
            ReceivingMethod.Delivery => store.HasDelivery ? 1 : GetDefaultDeliveryMethod(store),
            ReceivingMethod.ExpressDelivery => store.HasExpressDelivery ? 4 : GetDefaultDeliveryMethod(store),
            _ => GetDefaultDeliveryMethod(store)
        };
    }

    /// <summary>
    /// Applies a fixed priority of delivery (1), store pickup (2), car pickup (3) and express (4).
    /// It returns 0 when the store supports none of them.
    /// </summary>
    private int GetDefaultDeliveryMethod(Store store)
    {
        if (store.HasDelivery) return 1;
        if (store.HasStorePickUp) return 2;
        if (store.HasCarPickup) return 3;
        if (store.HasExpressDelivery) return 4;
        return 0;
    }

    public async Task<Result<SetShopResponse, DomainError>> SetCurrentUserStore(Store store, ReceivingMethod receivingMethod, bool? simulate)
    {
        // A null store fails at this point without any network call.
        if (store == null)
        {
            return Result.Failure<SetShopResponse, DomainError>(new UnknownError
            {
                Message = "Store is null"
            });
        }

        // The delivery code is computed at request time from the store's current flags, and
        // simulate is forwarded unchanged, including null.
        return (await _requestExecutor.ExecuteWithToken(
                    (cancellationToken, tokenModel) => _storeApi.SetCurrentShop(tokenModel.Token,
                        new SetShopRequest(store.Id, GetDeliveryMethod(store, receivingMethod), simulate),
                        cancellationToken)).ConfigureAwait(false))
            .Map(dto => dto, error => error.ToBaseDomainError());
    }

    /// <summary>
    /// Cities are loaded first so that the shop's region can be resolved into a City for the Store
    /// model. A failure there stops the method before the authenticated call is made.
    /// </summary>
    public async Task<Result<(ReceivingMethod? receivingMethod, Store store), DomainError>> CurrentUserStore()
    {
        var citiesResult = await Cities().ConfigureAwait(false);

        if (citiesResult.IsFailure)
        {
            return Result.Failure<(ReceivingMethod?, Store), DomainError>(citiesResult.Error);
        }

        var currentUserShopResult = await _requestExecutor.ExecuteWithToken(
            (cancellationToken, tokenModel) => _storeApi.CurrentOrDefault(tokenModel.Token, cancellationToken))
            .ConfigureAwait(false);

        if (currentUserShopResult.IsFailure)
        {
            return Result.Failure<(ReceivingMethod?, Store), DomainError>(currentUserShopResult.Error.ToBaseDomainError());
        }

        var dto = currentUserShopResult.Value.Current;
        // When no current shop is set, the result is still a success: it keeps the server's
        // receive method and carries a null store.
        if (dto == null)
        {
            return Result.Success<(ReceivingMethod?, Store), DomainError>((currentUserShopResult.Value.CurrentReceiveMethod, null));
        }
        var city = citiesResult.Value.FirstOrDefault(city => city.EcomId == dto.RegionId);

        // Unlike the list methods, a shop whose region is not among the cities is not silently
        // dropped. It turns the whole call into an UnknownError.
        if (city == null)
        {
            return Result.Failure<(ReceivingMethod?, Store), DomainError>(new UnknownError());
        }

        return Result.Success<(ReceivingMethod?, Store), DomainError>(
            (currentUserShopResult.Value.CurrentReceiveMethod, ShopDtoMapper.ToStoreModel(dto, city, _logService)));
    }

    /// <summary>
    /// Builds on AllCityShops without a coordinate, so it fails with the same errors, including an
    /// empty shop list.
    /// </summary>
    public async Task<Result<Store, DomainError>> DefaultStore()
    {
        var cityResult = await AllCityShops().ConfigureAwait(false);

        if (cityResult.IsFailure)
        {
            return Result.Failure<Store, DomainError>(cityResult.Error);
        }

        // Takes the first group whose city is marked default, then takes the first store in that
        // group flagged IsDefaultInCity. If either step finds nothing, the result is an
        // UnknownError.
        var defaultGroup = cityResult.Value.FirstOrDefault(group => group.Key.IsDefault);

        var store = defaultGroup?.FirstOrDefault(store => store.IsDefaultInCity);

        return store == null ? Result.Failure<Store, DomainError>(new UnknownError()) : Result.Success<Store, DomainError>(store);
    }

    /// <summary>
    /// Unlike AllCityShops, an empty shop list here is a success with an empty list. The stores are
    /// not grouped and stay in the order the API returned them.
    /// </summary>
    public async Task<Result<List<Store>, DomainError>> StoresForDeliveryLocation(float lat, float lon)
    {
        var citiesResult = await Cities().ConfigureAwait(false);

        if (citiesResult.IsFailure)
        {
            return Result.Failure<List<Store>, DomainError>(citiesResult.Error);
        }

        return (await _requestExecutor.Execute(
                (CancellationToken t) =>  _storeApi.Shops(lat, lon, t)
            ).ConfigureAwait(false))
            .Map(dto => dto.Shops.SelectNotNull(dto =>
            {
                var city = citiesResult.Value.FirstOrDefault(c => c.EcomId == dto.RegionId);

                if (city == null)
                {
                    return null;
                }

                return ShopDtoMapper.ToStoreModel(dto, city, _logService);
            }).ToList(), err => err.ToBaseDomainError());
    }

    /// <summary>
    /// Uses the ShopsGeo endpoint with double coordinates. No sorting is done here, so the list
    /// keeps the API's order, and unmatched regions are dropped in the same way as in
    /// StoresForDeliveryLocation.
    /// </summary>
    public async Task<Result<List<Store>, DomainError>> StoresSortedByCoordinates(double lat, double lon)
    {
        var citiesResult = await Cities().ConfigureAwait(false);

        if (citiesResult.IsFailure)
        {
            return Result.Failure<List<Store>, DomainError>(citiesResult.Error);
        }

        return (await _requestExecutor.Execute(
                (CancellationToken t) =>  _storeApi.ShopsGeo(lat, lon, t)
            ).ConfigureAwait(false))
            .Map(dto => dto.Shops.SelectNotNull(dto =>
            {
                var city = citiesResult.Value.FirstOrDefault(c => c.EcomId == dto.RegionId);

                if (city == null)
                {
                    return null;
                }

                return ShopDtoMapper.ToStoreModel(dto, city, _logService);
            }).ToList(), err => err.ToBaseDomainError());
    }

    public async Task<Result<DTO.ReceiveMethodsResponseDTO, DomainError>> ReceiveMethods()
    {
        // The location request uses high accuracy and a five-second limit, and its result is
        // awaited before the API call.
        var location = await _locationProvider.GetLocation(false, Microsoft.Maui.Devices.Sensors.GeolocationAccuracy.High, TimeSpan.FromSeconds(5));

        double? lat = null, lon = null;

        // If getting the location fails, latitude and longitude stay null and the request is still
        // sent without coordinates, rather than returning an error.
        if (location.IsSuccess)
        {
            lat = location.Value.Latitude;
            lon = location.Value.Longitude;
        }

        return (await _requestExecutor.ExecuteWithToken((ct, token) => _storeApi.GetReceiveMethods(token, lat, lon, ct)).ConfigureAwait(false))
            .Map(dto => dto, err => err.ToBaseDomainError());
    }
}
