/*
 * Store and city service whose calls return a Result with a DomainError on failure. AllCityShops
 * groups stores by City, optionally near a Location. CurrentUserStore pairs the store with a
 * ReceivingMethod that may be null. SetCurrentUserStore saves a store together with its method,
 * and its simulate argument defaults to null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.Address.DTO;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.DTO;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Ecom.Address;

public interface IStoreService
{
    Task<Result<IEnumerable<IGrouping<City, Store>>, DomainError>> AllCityShops(Location coordinates = null);

    Task<Result<(ReceivingMethod? receivingMethod, Store store), DomainError>> CurrentUserStore();

    Task<Result<Store, DomainError>> DefaultStore();

    Task<Result<SetShopResponse, DomainError>> SetCurrentUserStore(Store store, ReceivingMethod receivingMethod, bool? simulate = null);

    Task<Result<List<Store>, DomainError>> StoresForDeliveryLocation(float lat, float lon);
    Task<Result<IEnumerable<City>, DomainError>> Cities();
    Task<Result<ReceiveMethodsResponseDTO, DomainError>> ReceiveMethods();
}
