/*
 * Store, service and self-scan store lookups, each a Result with DomainError on failure.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Profile.Stores.Models;
using CSharpFunctionalExtensions;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Profile.Stores.Services;

public interface IFullStoreService
{
    Task<Result<List<FullStoreModel>, DomainError>>        GetStoresAsync();
    Task<Result<FullStoreModel, DomainError>>              GetStoreAsync(int storeId);
    Task<Result<List<FullStoreServiceModel>, DomainError>> GetServicesAsync();
    Task<Result<List<FullStoreModel>, DomainError>>        GetSelfScanStores(CancellationToken token = default);
}
