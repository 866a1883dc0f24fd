/*
 * Fetches stores that support self scanning, all of them or those near a point, as a Result with
 * DomainError on failure.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Profile.Stores.Models;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Profile.Stores.Repositories;

public interface ISelfScanStoresRepository
{
    Task<Result<List<FullStoreModel>, DomainError>> GetSelfScanStores(CancellationToken token = default);

    /// <summary>
    /// latitude and longitude are both doubles, so swapping them still compiles; maxDistanceInKm
    /// and maxCount stay null unless the caller sets them.
    /// </summary>
    Task<Result<List<FullStoreModel>, DomainError>> GetSelfScanStores(double            latitude,
                                                                      double            longitude,
                                                                      float?            maxDistanceInKm = null,
                                                                      int?              maxCount        = null,
                                                                      CancellationToken token           = default);
}
