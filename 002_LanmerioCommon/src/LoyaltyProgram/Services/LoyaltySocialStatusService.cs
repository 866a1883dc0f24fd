/*
 * Fetches the card holder's social status. It gets the saved token, then makes one request with a
 * timeout that defaults to 15, and maps the reply to a response model. A token failure is returned
 * unchanged, and a request error is converted to a DomainError.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Mappers;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.Services;

/// <summary>
/// The social status segments of the card holder.
/// </summary>
public class LoyaltySocialStatusService : ILoyaltySocialStatusService
{
    private readonly ILoyaltyProgramApi _api;
    private readonly IRequestExecutor _requestExecutor;
    private readonly ITokenService _tokenService;

    public LoyaltySocialStatusService(ITokenService tokenService, ILoyaltyProgramApi api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
        _tokenService = tokenService;
    }

    public async Task<Result<LoyaltyProgramSocialStatusResponse, DomainError>> GetSocialStatusAsync(int timeout = 15)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            // No request is made without a token.
            return Result.Failure<LoyaltyProgramSocialStatusResponse, DomainError>(tokenResult.Error);
        }

        // The lambda receives the executor's cancellation token and forwards it to the API call.
        var result = await _requestExecutor.ExecuteWithCustomTimeout(
            ct => _api.SocialStatus(tokenResult.Value.Token, ct), timeout).ConfigureAwait(false);

        // The reply is passed to the mapper without a null check.
        return result.Map(dto => LoyaltyProgramMappers.Map(dto), err => err.ToBaseDomainError());
    }
}
