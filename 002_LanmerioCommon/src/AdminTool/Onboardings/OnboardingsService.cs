/*
 * Fetches the onboardings list from the admin-tool API for the current store, loyalty segments and
 * device build/OS, and maps the response DTOs to models. A token is obtained first, and if that
 * fails the call stops with its error converted to a domain error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool.Onboardings.Infrastructure;
using Lanmerio.Common.AdminTool.Onboardings.Models;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.AdminTool.Onboardings;

public class OnboardingsService
{
    private readonly Infrastructure.IOnboardingsAPI _api;
    private readonly IAdminToolAuthorizer _authorizer;
    private readonly IRequestExecutor _requestExecutor;
    private readonly IDeviceService _deviceService;
    private readonly IEcomContext _ecomContext;
    private readonly IUserContext _userContext;

    public OnboardingsService(Infrastructure.IOnboardingsAPI api, IAdminToolAuthorizer authorizer, IRequestExecutor requestExecutor, IDeviceService deviceService, IEcomContext ecomContext, IUserContext userContext)
    {
        _api = api;
        _authorizer = authorizer;
        _requestExecutor = requestExecutor;
        _deviceService = deviceService;
        _ecomContext = ecomContext;
        _userContext = userContext;
    }

    public async Task<Result<IEnumerable<OnboardingModel>, DomainError>> GetOnboardings()
    {
        //1 - Get token
        var tokenResult = await _authorizer.UdidKey().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<IEnumerable<OnboardingModel>, DomainError>(tokenResult.Error.ToBaseDomainError());
        }
        
        // An empty or null segment list is sent as null: the ?. yields null for a missing list,
        // and the comparison with 0 is then false.
        var segments = _userContext.LoyaltyProgramSegments?.Count > 0
            ? _userContext.LoyaltyProgramSegments
            : null;

        //2 - Make request
        var serviceError = await _requestExecutor.Execute(ct => _api.Onboardings(tokenResult.Value, _ecomContext.ActiveStore.Id.ToString("D3"), segments, _deviceService.BuildNumberAndOSVersion, ct)).ConfigureAwait(false);
        // Both branches of the executor result are converted, so callers see only models or a
        // DomainError.
        return serviceError.Map(list => list.Select(dto => dto.ToModel()), err => err.ToBaseDomainError());
    }
}
