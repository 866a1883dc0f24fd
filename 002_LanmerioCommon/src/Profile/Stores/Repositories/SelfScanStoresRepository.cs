/*
 * Serves the self-scan store list from the cache and fetches it from the store service on a miss.
 * Successful results are cached for one day. A one-slot semaphore lets only one caller at a time
 * check the cache and fetch. The coordinate overload builds on that list: it computes kilometre
 * distances from the given point, sorts nearest first, then applies the optional distance limit
 * and count limit.
 */
using System.Threading;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Profile.Stores.Models;
using Lanmerio.Common.Profile.Stores.Services;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Profile.Stores.Repositories;

public class SelfScanStoresRepository : ISelfScanStoresRepository
{
	private const string SelfScanStoresCacheKey = "SelfScanStoresCacheKey";

    private readonly IFullStoreService _storeService;
	private readonly ICache _cache;
    private readonly ILogService _logService;
    
    /// <summary>
    /// One slot makes this an async lock. The finally block releases it even when the cache or the
    /// service throws.
    /// </summary>
    private readonly SemaphoreSlim _syncLock = new(1);
    
    public SelfScanStoresRepository(IFullStoreService storeService, ICache cache, ILogService logService)
    {
        _storeService = storeService;
        _cache = cache;
        _logService = logService;
    }

    public async Task<Result<List<FullStoreModel>, DomainError>> GetSelfScanStores(CancellationToken token = default)
    {
	    // The wait itself ignores the token; cancellation reaches only the service call.
	    await _syncLock.WaitAsync().ConfigureAwait(false);
	    try
	    {
		    var cacheStores = await _cache.TryGet<List<FullStoreModel>>(SelfScanStoresCacheKey).ConfigureAwait(false);
		    // Only null is a miss here; an empty cached list is returned as is.
		    if (cacheStores is not null)
			    return Result.Success<List<FullStoreModel>, DomainError>(cacheStores);
		    
		    var apiRequest = await _storeService.GetSelfScanStores(token).ConfigureAwait(false);
		    // Failures are not cached, so the next call asks the service again.
		    if (apiRequest.IsSuccess)
			    await _cache.Save(SelfScanStoresCacheKey, apiRequest.Value, TimeSpan.FromDays(1)).ConfigureAwait(false);

			return apiRequest;
	    }
	    finally
	    {
			_syncLock.Release();
	    }
    }

    /// <summary>
    /// Nearest stores first; stores without coordinates are left out when a distance limit is
    /// given and otherwise sort to the end.
    /// </summary>
    public async Task<Result<List<FullStoreModel>, DomainError>> GetSelfScanStores(double            latitude,
                                                                                   double            longitude,
                                                                                   float?            maxDistanceInKm = null,
                                                                                   int?              maxCount        = null,
                                                                                   CancellationToken token           = default)
    {
	    var storesResult = await GetSelfScanStores(token).ConfigureAwait(false);
	    if (storesResult.IsFailure)
		    return storesResult;

	    var from = new Location(latitude, longitude);
	    // A store with either coordinate exactly 0.0 gets double.MaxValue. For example, latitude
	    // 0.0 with longitude 37.6 counts as having no coordinates.
	    IEnumerable<(FullStoreModel Store, double Distance)> stores = storesResult.Value
		    .Select(store => (store, store.Latitude != 0.0 && store.Longitude != 0.0
			    ? Location.CalculateDistance(from, new Location(store.Latitude, store.Longitude), DistanceUnits.Kilometers)
			    : double.MaxValue))
		    .OrderBy(x => x.Item2);

	    // This runs after sorting and before Take, so maxCount counts only stores within range.
	    if (maxDistanceInKm.HasValue)
		    stores = stores.Where(x => x.Distance <= maxDistanceInKm.Value);

	    if (maxCount.HasValue)
		    stores = stores.Take(maxCount.Value);

	    return Result.Success<List<FullStoreModel>, DomainError>(stores.Select(x => x.Store).ToList());
    }
}
