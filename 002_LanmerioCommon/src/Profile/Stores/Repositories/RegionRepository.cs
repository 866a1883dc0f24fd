/*
 * Keeps the region list in the shared cache under one key and fills it from the region service
 * when the cache is empty. The cache is also refreshed when its creation time falls on a different
 * UTC day. Only successful service results are saved. A failed load becomes an empty list rather
 * than an error, so FromCacheOrApiAsync always returns success. FromCacheAsync fails with
 * UnknownError when the id is absent, which includes the case where the load failed.
 */
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Profile.Stores.Dto;
using Lanmerio.Common.Profile.Stores.Infrastructure;
using Lanmerio.Common.Profile.Stores.Models;
using Lanmerio.Common.Profile.Stores.Services;

namespace Lanmerio.Common.Profile.Stores.Repositories;

public class RegionRepository : IRegionRepository
{
	public const string RegionsCacheKey = "REGIONS_CACHE_KEY";
	private readonly ICache _cache;
	private readonly IRegionService _regionService;

	public RegionModel DefaultRegion { get; } = new RegionModel
	{
		Name = "Москва и область",
		Id = 3 // Москва
	};

	public RegionRepository(ICache cache, IRegionService regionService)
	{
		_cache = cache;
		_regionService = regionService;
	}

	public async Task<Result<List<RegionModel>, DomainError>> FromCacheOrApiAsync()
	{
		var result = await RestoreCacheAsync();

		return result is not null && result.Count > 0
			? Result.Success<List<RegionModel>, DomainError>(result.ToModel().ToList())
			: Result.Success<List<RegionModel>, DomainError>(new());
	}

	public async Task<Result<RegionModel, DomainError>> FromCacheAsync(int regionId)
	{
		var storesCache = await RestoreCacheAsync();
		var regionFromCache = storesCache.FirstOrDefault(c => c.Id == regionId);

		return regionFromCache is null
			? Result.Failure<RegionModel, DomainError>(new UnknownError())
			: Result.Success<RegionModel, DomainError>(regionFromCache.ToModel());
	}

	public async Task UpdateCacheOrNothingAsync()
	{
		var cacheInfoTime = await _cache.GetCreatedAt(RegionsCacheKey);

		// The entry counts as stale by calendar date, not elapsed hours, as IsMoreThenOnDayAgo
		// shows.
		if (cacheInfoTime is null || cacheInfoTime is not null && IsMoreThenOnDayAgo(cacheInfoTime.Value.UtcDateTime))
			await LoadFromApi();
	}

	public async Task ClearCacheAsync()
	{
		await _cache.Remove(RegionsCacheKey);
	}

	private async Task<List<FullRegionDto>> RestoreCacheAsync()
	{
		var storesCache = await _cache.TryGet<List<FullRegionDto>>(RegionsCacheKey);
		// An empty cached list counts as a miss, so it triggers another service call.
		if (storesCache is not null && storesCache.Any())
			return storesCache;

		var regions = await LoadFromApi();
		// The service error is dropped here, so callers only see an empty list.
		if (regions.IsFailure)
			return new();

		storesCache = regions.Value;
		return storesCache;
	}

	private async Task<Result<List<FullRegionDto>, DomainError>> LoadFromApi()
	{
		var regions = await _regionService.GetRegionAsync();
		if (regions.IsSuccess)
			await SaveCache(regions.Value);

		return regions;
	}

	private async Task SaveCache(List<FullRegionDto> regions)
	{
		await _cache.Save(RegionsCacheKey, regions);
	}

	private bool IsMoreThenOnDayAgo(DateTime dateTime)
	{
		// Compares UTC dates only. For example, an entry saved at 23:50 UTC is stale at 00:10 UTC,
		// while one saved at 00:10 is still fresh at 23:50 the same day.
		return dateTime.Date != DateTime.UtcNow.Date;
	}
}
