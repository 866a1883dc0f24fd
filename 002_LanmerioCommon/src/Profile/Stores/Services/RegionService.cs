/*
 * Fetches regions through the request executor with the API's GetRegions call.
 */
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Profile.Stores.Dto;
using Lanmerio.Common.Profile.Stores.Services;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Profile.Stores.Services;

public class RegionService : IRegionService
{
	private readonly IRegionApi _api;
	private readonly IRequestExecutor _requestExecutor;

	public RegionService(IRegionApi api, IRequestExecutor requestExecutor)
	{
		_api = api;
		_requestExecutor = requestExecutor;
	}

	public async Task<Result<List<FullRegionDto>, DomainError>> GetRegionAsync()
	{
		var regions = await _requestExecutor.Execute(_api.GetRegions).ConfigureAwait(false);

		// Success values pass through unchanged. Only the error side is converted with
		// ToBaseDomainError, so callers receive a DomainError.
		return regions.Map(
			dto => dto,
			err => err.ToBaseDomainError());
	}
}
