/*
 * Gets the card balance and status. It fetches the saved token first, then makes one balance
 * request with the caller's timeout. The reply is mapped to a card entity, or the request error is
 * converted to a DomainError.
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
/// Card balance and status. A token failure is returned as is, without a request.
/// </summary>
public class LoyaltyProgramBalanceService : ILoyaltyProgramBalanceService
{
    private readonly ILoyaltyProgramApi _api;
    private readonly IRequestExecutor _requestExecutor;
    private readonly ITokenService _tokenService;

    public LoyaltyProgramBalanceService(ITokenService tokenService, ILoyaltyProgramApi api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
        _tokenService = tokenService;
    }

    /// <summary>
    /// Unlike the other points services, this timeout has no default, so every caller must pass
    /// one.
    /// </summary>
    public async Task<Result<LoyaltyCardEntity, DomainError>> GetBalanceAsync(int timeout)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<LoyaltyCardEntity, DomainError>(tokenResult.Error);
        }

        var result = await _requestExecutor.ExecuteWithCustomTimeout(
            ct => _api.Balance(tokenResult.Value.Token, ct), timeout).ConfigureAwait(false);

        // There is no null check on the reply; the mapper gets whatever the API returned.
        return result.Map(dto => LoyaltyProgramMappers.Map(dto), err => err.ToBaseDomainError());
    }
}
