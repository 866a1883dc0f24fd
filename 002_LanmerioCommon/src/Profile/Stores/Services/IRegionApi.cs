/*
 * Refit client that loads the region list.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Profile.Stores.Dto;
using Refit;

namespace Lanmerio.Common.Profile.Stores.Services;

public interface IRegionApi
{
    [Get("/regions")]
    Task<List<FullRegionDto>> GetRegions(CancellationToken cancellationToken = default);
}
