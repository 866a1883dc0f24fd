/*
 * Reads two points figures for the signed-in card. Each method first gets the saved token from the
 * token service and returns its error unchanged if that fails. Otherwise it calls the loyalty API
 * with the token and a caller-set timeout that defaults to 15. It then maps the reply to entities,
 * or converts the request error to a DomainError.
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
/// Points that expire soon and points that are booked but not yet active.
/// </summary>
public class LoyaltyPointsExpirationService : ILoyaltyPointsExpirationService
{
    private readonly ILoyaltyProgramApi _api;
    private readonly IRequestExecutor _requestExecutor;
    private readonly ITokenService _tokenService;

    public LoyaltyPointsExpirationService(ITokenService tokenService, ILoyaltyProgramApi api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
        _tokenService = tokenService;
    }

    public async Task<Result<IEnumerable<ExpirationPointsEntity>, DomainError>> GetPointsExpirationsAsync(int timeout = 15)
    {
        // The token error is already a DomainError, so it is returned without conversion.
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<IEnumerable<ExpirationPointsEntity>, DomainError>(tokenResult.Error);
        }

        var result = await _requestExecutor.ExecuteWithCustomTimeout(
            ct => _api.ExpirationPoints(tokenResult.Value.Token, ct), timeout).ConfigureAwait(false);

        // A null list becomes an empty sequence; otherwise each item is mapped and the result is
        // copied into a list.
        return result.Map(
            dto => dto?.Select(LoyaltyProgramMappers.Map).ToList() ?? Enumerable.Empty<ExpirationPointsEntity>(),
            err => err.ToBaseDomainError());
    }

    public async Task<Result<DelayedPointsEntity, DomainError>> GetDelayedPointsAsync(int timeout = 15)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<DelayedPointsEntity, DomainError>(tokenResult.Error);
        }

        var result = await _requestExecutor.ExecuteWithCustomTimeout(
            ct => _api.DelayedPoints(tokenResult.Value.Token, ct), timeout).ConfigureAwait(false);

        // Unlike the list above, a null reply is not checked here but handed straight to the
        // mapper.
        return result.Map(dto => LoyaltyProgramMappers.Map(dto), err => err.ToBaseDomainError());
    }
}
