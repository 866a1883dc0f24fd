/*
 * Finds the stores that can deliver to an address by looking them up from its latitude and
 * longitude, and turns the outcomes into domain errors. A missing coordinate or a failed lookup
 * gives UnknownError. An empty list gives NoStoreForDelivery, so a success always carries at least
 * one store.
 */
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.Address.Models;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.AddressStoreSelection;

public class AvailableDeliveryStoresFinder
{
    private readonly IStoreService _storeService;

    public AvailableDeliveryStoresFinder(IStoreService storeRepository)
    {
        _storeService = storeRepository;
    }

    public async Task<Result<List<Store>, DomainError>> FindAllStores(DeliveryAddress address)
    {
        if (address.Coordinate == null)
        {
            return Result.Failure<List<Store>, DomainError>(new UnknownError());
        }

        var result = await _storeService.StoresForDeliveryLocation(address.Coordinate.Lat, address.Coordinate.Lon);
        if (result.IsFailure)
        {
            // The service's own error is dropped and replaced by UnknownError.
            return Result.Failure<List<Store>, DomainError>(new UnknownError());
        }

        if (result.IsSuccess && result.Value.Count == 0)
        {
            return Result.Failure<List<Store>, DomainError>(new NoStoreForDelivery());
        }

        return Result.Success<List<Store>, DomainError>(result.Value!);
    }
}
