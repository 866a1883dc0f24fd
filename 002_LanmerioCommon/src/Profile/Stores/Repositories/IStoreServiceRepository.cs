/*
 * Cache of store services: refresh it, read it as a Result, or clear it.
 */
namespace Lanmerio.Common.Profile.Stores.Repositories;

using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Profile.Stores.Models;
using CSharpFunctionalExtensions;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface IStoreServiceRepository
{
    Task UpdateCacheOrNothingAsync();
    Task<Result<List<FullStoreServiceModel>, DomainError>> FromCacheAsync();
    Task ClearCacheAsync();
}
