/*
 * Refit client for all stores, a single store, the store services, and the self-scan stores.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Profile.Stores.Dto;
using Refit;

namespace Lanmerio.Common.Profile.Stores.Services;

public interface IFullStoreApi
{
    [Get("/stores")]
    Task<List<FullStoreDto>> GetStores(CancellationToken cancellationToken = default);

    /// <summary>
    /// storeId fills {storeId} in the route by name.
    /// </summary>
    [Get("/stores/{storeId}")]
    Task<FullStoreDto> GetStore(int               storeId,
                                CancellationToken cancellationToken = default);

    /// <summary>
    /// The caller must supply the User-Agent header value on each call.
    /// </summary>
    [Get("/services")]
    Task<List<FullStoreServiceDto>> GetAllServicesAsync(
        [Header("User-Agent")]
        string                           userAgent,
        CancellationToken cancellationToken = default);
    
    /// <summary>
    /// The scanning=true query is fixed in the route, so no parameter sets it.
    /// </summary>
    [Get("/stores?scanning=true")]
    Task<List<FullStoreDto>> GetSelfScanStores(
        CancellationToken cancellationToken = default);
}
