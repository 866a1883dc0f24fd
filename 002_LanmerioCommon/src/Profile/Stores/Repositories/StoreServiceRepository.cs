/*
 * Keeps the list of store services, with their icons, in the cache and refreshes it from the API
 * at most once per UTC calendar day. Reads never call the API: FromCacheAsync returns only what an
 * earlier UpdateCacheOrNothingAsync saved, or an empty list.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Profile.Stores.Models;
using Lanmerio.Common.Profile.Stores.Services;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Profile.Stores.Repositories;

public class StoreServiceRepository : IStoreServiceRepository
{
	public const string FullStoresServicesCacheKey = "STORES_SERVICES_CACHE_KEY";

	private readonly ICache _cache;

	private readonly IFullStoreService _storeService;

	public StoreServiceRepository(ICache cache, IFullStoreService storeService)
	{
		_cache = cache;
		_storeService = storeService;
	}

	public async Task<Result<List<FullStoreServiceModel>, DomainError>> FromCacheAsync()
	{
		// Always succeeds; a missing or empty cache gives an empty list.
		return Result.Success<List<FullStoreServiceModel>, DomainError>((await RestoreCacheAsync()).ToList());
	}

	public async Task UpdateCacheOrNothingAsync()
	{
		DateTimeOffset? value = await _cache.GetCreatedAt("STORES_SERVICES_CACHE_KEY");
		// No cached entry means a fetch; an entry from the same UTC day skips it.
		if (value.HasValue)
		{
			DateTimeOffset valueOrDefault = value.GetValueOrDefault();
			if (!IsMoreThenOnDayAgo(valueOrDefault.UtcDateTime))
			{
				return;
			}
		}
		Result<List<FullStoreServiceModel>, DomainError> result = await _storeService.GetServicesAsync();
		// A failed, null or empty response keeps the old cache instead of overwriting it.
		if (result.IsSuccess && result.Value != null && result.Value.Any())
		{
			await SaveCache(result.Value);
		}
	}

	public async Task ClearCacheAsync()
	{
		await _cache.Remove("STORES_SERVICES_CACHE_KEY");
	}

	private async Task SaveCache(List<FullStoreServiceModel> services)
	{
		// Saved with no expiry argument, unlike the store list, which is saved for one day.
		await _cache.Save("STORES_SERVICES_CACHE_KEY", services);
	}

	private async Task<List<FullStoreServiceModel>> RestoreCacheAsync()
	{
		if (await _cache.TryGet<List<FullStoreServiceModel>>("STORES_SERVICES_CACHE_KEY") is { } value && value.Any())
		{
			return value;
		}
		return new List<FullStoreServiceModel>();
	}

	private bool IsMoreThenOnDayAgo(DateTime dateTime)
	{
		// Compares calendar dates, not elapsed time. For example, an entry saved at 23:50 UTC is
		// stale at 00:05 the next day, while one saved at 00:05 stays fresh until midnight.
		return dateTime.Date != DateTime.UtcNow.Date;
	}
}
