/*
 * Loads the card's purchase history. It fetches the saved token, makes one purchases request and
 * maps each entry. A token failure is returned as is, and a request error is converted to a
 * DomainError.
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
/// The purchases and points operations history of the card.
/// </summary>
public class LoyaltyProgramPurchasesHistoryService : ILoyaltyProgramPurchasesHistoryService
{
    private readonly ILoyaltyProgramApi _api;
    private readonly IRequestExecutor _requestExecutor;
    private readonly ITokenService _tokenService;

    public LoyaltyProgramPurchasesHistoryService(ITokenService tokenService, ILoyaltyProgramApi api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
        _tokenService = tokenService;
    }

    /// <summary>
    /// Takes no timeout, unlike the balance and points calls.
    /// </summary>
    public async Task<Result<IEnumerable<LoyaltyProgramPurchase>, DomainError>> GetHistoryAsync()
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<IEnumerable<LoyaltyProgramPurchase>, DomainError>(tokenResult.Error);
        }

        // Uses Execute rather than ExecuteWithCustomTimeout, so the executor's own timeout
        // applies.
        var result = await _requestExecutor.Execute(
            ct => _api.Purchases(tokenResult.Value.Token, ct)).ConfigureAwait(false);

        // A null reply becomes an empty sequence; otherwise the entries are mapped into a list.
        return result.Map(
            dto => dto?.Select(LoyaltyProgramMappers.Map).ToList() ?? Enumerable.Empty<LoyaltyProgramPurchase>(),
            err => err.ToBaseDomainError());
    }
}
