/*
 * Serves store data from a cache that lives one day, loading from the store API when the cache is
 * empty, and searches, filters and sorts the stores by distance. Each API load first fills service
 * icons from the service repository's cache, so icons appear only if that cache was filled
 * beforehand. RegionOfFirstStore is shared state, written by each API load and by each geo sort.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Stores.Infrastructure;
using Lanmerio.Common.Profile.Stores.Models;
using Lanmerio.Common.Profile.Stores.Services;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Profile.Stores.Repositories;

public class StoreRepository : IStoreRepository
{
	private const string FullStoresCacheKey = "FULL_STORES_CACHE_KEY";

	private readonly IFullStoreService _storeService;

	private readonly ICache _cache;

	private readonly IStoreServiceRepository _storeServiceRepository;

	/// <summary>
	/// Region of the first store from the last API load, or of the nearest store from the last geo
	/// sort; null until either has run.
	/// </summary>
	public RegionModel? RegionOfFirstStore { get; private set; }

	public StoreRepository(IFullStoreService storeService, ICache cache, IStoreServiceRepository storeServiceRepository)
	{
		_storeService = storeService;
		_cache = cache;
		_storeServiceRepository = storeServiceRepository;
	}

	/// <summary>
	/// Search text matches address or name, ignoring case; the filters combine with AND. A failed
	/// load comes back as an empty success list, because RestoreCacheAsync turns the error into an
	/// empty list.
	/// </summary>
	public async Task<Result<List<FullStoreListModel>, DomainError>> FromCacheOrApiAsync(string? searchText = null, FullStoreFilterModel? filter = null, Location? geoPosition = null)
	{
		IEnumerable<FullStoreModel> list = (await RestoreCacheAsync()).AsEnumerable();
		if (!string.IsNullOrWhiteSpace(searchText))
		{
			searchText = searchText.Trim();
			// The Where chain is lazy: it runs once in the distance loop below and again when the
			// sorted result is built.
			list = list.Where((FullStoreModel c) => c.Address.ContainsIgnoreCase(searchText) || c.Name.ContainsIgnoreCase(searchText));
		}
		if (filter != null)
		{
			if (filter.RegionId.HasValue)
			{
				list = list.Where((FullStoreModel c) => c.Region.Id == filter.RegionId.Value);
			}
			if (filter.StoreType.HasValue)
			{
				list = list.Where((FullStoreModel c) => c.StoreType == filter.StoreType);
			}
			if (filter.ServiceIds.Any())
			{
				// A store must offer every selected service; for example, selected services {2, 5}
				// keep a store offering {1, 2, 5} and drop one offering only {2}.
				list = list.Where((FullStoreModel c) => filter.ServiceIds.All((int serviceId) => c.Services.Any((FullStoreServiceModel service) => service.Id == serviceId)));
			}
		}
		if (geoPosition != null)
		{
			foreach (FullStoreModel item in list)
			{
				// Coordinates of zero mean unknown; such stores get the largest distance so they
				// sort to the end.
				if (item.Latitude != 0.0 && item.Longitude != 0.0)
				{
					Location to = new Location(item.Latitude, item.Longitude);
					// The distance is written onto the store object itself, so it stays there
					// after this call.
					item.DistanceFromGeo = Location.CalculateDistance(geoPosition, to, DistanceUnits.Kilometers);
				}
				else
				{
					item.DistanceFromGeo = double.MaxValue;
				}
			}
			// OrderBy is stable, so stores set to MaxValue keep their filtered order among
			// themselves at the end.
			list = list.OrderBy((FullStoreModel store) => store.DistanceFromGeo);
		}
		return Result.Success<List<FullStoreListModel>, DomainError>(FullStoresMapper.ToModel(list).ToList());
	}

	/// <summary>
	/// Unlike the other lookups, this returns the API error when both the cache and the API fail.
	/// On success it gives full models sorted nearest first.
	/// </summary>
	public async Task<Result<List<FullStoreModel>, DomainError>> FromCacheOrApiByGeoAsync(Location geoPosition)
	{
		Result<List<FullStoreModel>, DomainError> storesRequest = await RestoreCacheAsyncSafe();
		if (storesRequest.IsFailure)
		{
			return storesRequest;
		}
		List<FullStoreModel> stores = storesRequest.Value;
		IEnumerable<FullStoreModel> list = stores;
		foreach (FullStoreModel item in list)
		{
			// Either coordinate being 0 marks the position unknown; for example, latitude 0 with
			// longitude 37.6 still gets double.MaxValue.
			if (item.Latitude != 0.0 && item.Longitude != 0.0)
			{
				Location to = new Location(item.Latitude, item.Longitude);
				item.DistanceFromGeo = Location.CalculateDistance(geoPosition, to, DistanceUnits.Kilometers);
			}
			else
			{
				item.DistanceFromGeo = double.MaxValue;
			}
		}
		List<FullStoreModel> value = list.OrderBy((FullStoreModel c) => c.DistanceFromGeo).ToList();
		// Null when no stores exist; this overwrites the region set by LoadFromApi.
		RegionOfFirstStore = value.FirstOrDefault()?.Region;
		return Result.Success<List<FullStoreModel>, DomainError>(value);
	}

	/// <summary>
	/// Uses the same search and filter rules as FromCacheOrApiAsync on a list the caller already
	/// holds. It does no distance work and keeps the input order.
	/// </summary>
	public List<FullStoreListModel> FilterStores(List<FullStoreModel> stores, string? searchText = null, FullStoreFilterModel? filter = null)
	{
		IEnumerable<FullStoreModel> list = stores.AsEnumerable();
		if (!string.IsNullOrWhiteSpace(searchText))
		{
			searchText = searchText.Trim();
			list = list.Where((FullStoreModel c) => c.Address.ContainsIgnoreCase(searchText) || c.Name.ContainsIgnoreCase(searchText));
		}
		if (filter != null)
		{
			if (filter.RegionId.HasValue)
			{
				list = list.Where((FullStoreModel c) => c.Region.Id == filter.RegionId.Value);
			}
			if (filter.StoreType.HasValue)
			{
				list = list.Where((FullStoreModel c) => c.StoreType == filter.StoreType);
			}
			if (filter.ServiceIds.Any())
			{
				list = list.Where((FullStoreModel c) => filter.ServiceIds.All((int serviceId) => c.Services.Any((FullStoreServiceModel service) => service.Id == serviceId)));
			}
		}
		return FullStoresMapper.ToModel(list).ToList();
	}

	/// <summary>
	/// A store absent from the data gives ConnectionError, the same error a failed load produces
	/// through the empty list.
	/// </summary>
	public async Task<Result<FullStoreModel, DomainError>> FromCacheOrApiAsync(int storeId)
	{
		FullStoreModel fullStoreModel = (await RestoreCacheAsync()).FirstOrDefault((FullStoreModel c) => c.Id == storeId);
		if (fullStoreModel != null)
		{
			return Result.Success<FullStoreModel, DomainError>(fullStoreModel);
		}
		return Result.Failure<FullStoreModel, DomainError>(new ConnectionError());
	}

	/// <summary>
	/// Matches on ExternalId instead of Id; if several stores share it, the first one found wins.
	/// </summary>
	public async Task<Result<FullStoreModel, DomainError>> FromCacheOrApiByExternalIdAsync(int storeExternalId)
	{
		FullStoreModel fullStoreModel = (await RestoreCacheAsync()).FirstOrDefault((FullStoreModel c) => c.ExternalId == storeExternalId);
		if (fullStoreModel != null)
		{
			return Result.Success<FullStoreModel, DomainError>(fullStoreModel);
		}
		return Result.Failure<FullStoreModel, DomainError>(new ConnectionError());
	}

	/// <summary>
	/// Reloads only when an entry exists and was created more than one day ago. For example, an
	/// entry created at 10:00 yesterday reloads at 10:01 today but not at 09:59. With nothing
	/// cached it does nothing, and the first read loads instead.
	/// </summary>
	public async Task UpdateCacheOrNothingAsync()
	{
		DateTimeOffset? time = await _cache.GetCreatedAt("FULL_STORES_CACHE_KEY");
		if (time.HasValue && time.Value.UtcDateTime.AddDays(1.0) < DateTime.UtcNow)
		{
			await LoadFromApi();
		}
	}

	public async Task ClearCacheAsync()
	{
		await _cache.Remove("FULL_STORES_CACHE_KEY");
	}

	/// <summary>
	/// On success it records the first store's region, fills icons and caches the list for one day.
	/// On failure it returns the error and leaves the cache as it was.
	/// </summary>
	private async Task<Result<List<FullStoreModel>, DomainError>> LoadFromApi()
	{
		Result<List<FullStoreModel>, DomainError> storesRequest = await _storeService.GetStoresAsync();
		if (storesRequest.IsSuccess)
		{
			List<FullStoreModel> stores = storesRequest.Value;
			RegionOfFirstStore = stores.FirstOrDefault()?.Region;
			// Icons are filled before Save so the cached copy carries them.
			await RestoreIcons(stores);
			await _cache.Save("FULL_STORES_CACHE_KEY", stores, TimeSpan.FromDays(1.0));
		}
		return storesRequest;
	}

	private async Task RestoreIcons(List<FullStoreModel> stores)
	{
		Result<List<FullStoreServiceModel>, DomainError> result = await _storeServiceRepository.FromCacheAsync();
		if (result.IsSuccess)
		{
			foreach (FullStoreModel store in stores)
			{
				foreach (FullStoreServiceModel service in store.Services)
				{
					// Each service takes the icon of the cached service with the same Id; an Id
					// missing from that list, or an empty service cache, leaves the icon empty.
					service.Icon = result.Value.FirstOrDefault((FullStoreServiceModel c) => c.Id == service.Id)?.Icon ?? string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// An empty cached list counts as a miss and triggers an API load; an API failure becomes an
	/// empty list.
	/// </summary>
	private async Task<List<FullStoreModel>> RestoreCacheAsync()
	{
		List<FullStoreModel> list = await _cache.TryGet<List<FullStoreModel>>("FULL_STORES_CACHE_KEY");
		if (list != null && list.Any())
		{
			return list;
		}
		Result<List<FullStoreModel>, DomainError> result = await LoadFromApi();
		if (result.IsFailure)
		{
			return new List<FullStoreModel>();
		}
		list = result.Value;
		return list;
	}

	private async Task<Result<List<FullStoreModel>, DomainError>> RestoreCacheAsyncSafe()
	{
		// Uses the same cache check as RestoreCacheAsync, but returns the API failure instead of
		// an empty list; the cached list converts implicitly to a success result.
		if (await _cache.TryGet<List<FullStoreModel>>("FULL_STORES_CACHE_KEY") is { } value && value.Count > 0)
		{
			return value;
		}
		return await LoadFromApi();
	}
}
