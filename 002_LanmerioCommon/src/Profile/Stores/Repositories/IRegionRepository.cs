/*
 * Region cache: refresh it, read all regions or one by id, clear it, and get the default region
 * without I/O.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Profile.Stores.Models;
using CSharpFunctionalExtensions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanmerio.Common.Profile.Stores.Repositories
{
    public interface IRegionRepository
    {
        Task UpdateCacheOrNothingAsync();
        Task<Result<List<RegionModel>, DomainError>> FromCacheOrApiAsync();
        Task<Result<RegionModel, DomainError>> FromCacheAsync(int regionId);
        RegionModel DefaultRegion { get; }
        Task ClearCacheAsync();
    }
}
