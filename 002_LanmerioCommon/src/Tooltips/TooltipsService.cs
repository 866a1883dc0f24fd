/*
 * Fetches tooltips from the admin tool API. It first gets a UdidKey token from the authorizer, and
 * if that fails it returns a domain error without calling the API. Otherwise the request runs
 * through the request executor and each DTO is mapped to a Tooltip, with service errors converted
 * to domain errors.
 */
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Tooltips;

public class TooltipsService : ITooltipsService
{
    private readonly ITooltipsApi _api;
    private readonly IAdminToolAuthorizer _authorizer;
    private readonly IRequestExecutor _requestExecutor;

    public TooltipsService(ITooltipsApi api, IAdminToolAuthorizer authorizer, IRequestExecutor requestExecutor)
    {
        _api = api;
        _authorizer = authorizer;
        _requestExecutor = requestExecutor;
    }
    
    public async Task<Result<Tooltip[], DomainError>> GetTooltips()
    {
        var tokenResult = await _authorizer.UdidKey().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<Tooltip[],DomainError>(tokenResult.Error.ToBaseDomainError());
        }

        // An empty response list counts as ApiContractError here, so the repository never caches
        // an empty array.
        var result = (await _requestExecutor.Execute(ct => _api.Tooltips(tokenResult.Value, ct)).ConfigureAwait(false))
            .Ensure(r => r.Count > 0, new ApiContractError())
            .Map(dto => dto.Select(x => TooltipsMapper.ToModel(x)).ToArray(), err => err.ToBaseDomainError());
        return result;
    }
}
