/*
 * Store cache over the store API: look up stores by geo position, by text and filter, by id or by
 * external id, and clear the cache. FilterStores filters a list already in hand without I/O,
 * turning FullStoreModel into FullStoreListModel.
 */
#nullable enable
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Profile.Stores.Models;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Profile.Stores.Repositories;

public interface IStoreRepository
{
    Task UpdateCacheOrNothingAsync();
    Task<Result<List<FullStoreModel>, DomainError>> FromCacheOrApiByGeoAsync(Location geoPosition);
    Task<Result<List<FullStoreListModel>, DomainError>> FromCacheOrApiAsync(string? searchText = null, FullStoreFilterModel? filter = null, Location? geoPosition = null);
    List<FullStoreListModel> FilterStores(List<FullStoreModel> stores, string? searchText = null, FullStoreFilterModel? filter = null);
    /// <summary>
    /// The external id lookup needs its own name because another int overload would clash with this
    /// one.
    /// </summary>
    Task<Result<FullStoreModel, DomainError>> FromCacheOrApiAsync(int    storeId);
    Task<Result<FullStoreModel, DomainError>> FromCacheOrApiByExternalIdAsync(int   externalStoreId);
    RegionModel RegionOfFirstStore { get; }
    Task ClearCacheAsync();
}
