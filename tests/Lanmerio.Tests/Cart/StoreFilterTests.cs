/*
 * Checks how store filtering combines the filter screen's choices with a search text. Five stores
 * are built in memory and passed straight to StoreRepository.FilterStores, and a
 * FullStoreFilterService collects the choices. The expected ids show two things: choices count
 * only after Apply, and the search text narrows the result further.
 */
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Profile.Stores.Models;
using Lanmerio.Common.Profile.Stores.Repositories;
using Lanmerio.Common.Profile.Stores.Services;
using Lanmerio.Tests.Profile;
using Xunit;

namespace Lanmerio.Tests.Cart;

/// <summary>
/// The store list is filtered by the applied filter only: choices on the filter screen count once
/// applied, and then a store must be in the region, of the type and offer every chosen service.
/// </summary>
public class StoreFilterTests
{
    /// <summary>
    /// Builds one store. The region gets its name from the id, so region 1 is named "Регион 1", and
    /// each service id becomes a service model that has only its Id set.
    /// </summary>
    private static FullStoreModel Store(int id, int region, StoreType type, string address, params int[] services) => new()
    {
        Id = id, Name = "Магазин " + id, Address = address, StoreType = type, Region = new RegionModel { Id = region, Name = "Регион " + region },
        Services = services.Select(s => new FullStoreServiceModel { Id = s }).ToList()
    };

    [Fact]
    public void Stores_match_the_applied_region_type_and_all_chosen_services_and_the_search_text()
    {
        // Against region 1, Supermarket and services 5 and 7, only stores 1 and 5 pass. Store 2
        // lacks service 7, store 3 is a Gipermarket and store 4 is in region 2. Store 5 passes
        // even though it also offers 9.
        var stores = new List<FullStoreModel>
        {
            Store(1, 1, StoreType.Supermarket, "Тверская, 1", 5, 7),
            Store(2, 1, StoreType.Supermarket, "Тверская, 9", 5),
            Store(3, 1, StoreType.Gipermarket, "Ленинский, 2", 5, 7),
            Store(4, 2, StoreType.Supermarket, "Невский, 3", 5, 7),
            Store(5, 1, StoreType.Supermarket, "Ленинский, 40", 5, 7, 9),
        };
        var repository = new StoreRepository(Edge<IFullStoreService>.Create().Api, new MemoryCache(), Edge<IStoreServiceRepository>.Create().Api);
        var filter = new FullStoreFilterService(repository, Edge<IRegionRepository>.Create().Api);
        filter.SetRegion(1, "Регион 1");
        filter.SetStoreType(StoreType.Supermarket);
        filter.SetService(true, 5);
        filter.SetService(true, 7);
        // Service 9 is chosen and then unchosen, so it should not be required. If it were
        // required, store 1 would drop out and only store 5 would be left.
        filter.SetService(true, 9);
        filter.SetService(false, 9);

        // Apply has not been called yet, so filter.Filter does not restrict anything and all five
        // stores come back.
        Assert.Equal(5, repository.FilterStores(stores, null, filter.Filter).Count);
        filter.Apply();

        Assert.Equal(new[] { 1, 5 }, repository.FilterStores(stores, null, filter.Filter).Select(s => s.Id));
        // The search text has spaces around it and is in lowercase, yet it still matches
        // "Ленинский, 40". Store 3's "Ленинский, 2" also matches the text, but the store is
        // already excluded by its type.
        Assert.Equal(new[] { 5 }, repository.FilterStores(stores, " ленинский ", filter.Filter).Select(s => s.Id));
    }
}
