/*
 * Fetches the details of one loyalty transaction by id and returns them as a
 * LoyaltyTransactionDetails model. It reads the saved token first and stops with that token's
 * DomainError on failure, so the API is called only once a token exists.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Mappers;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.Services.TransactionDetails;

public class TransactionDetailsService : ITransactionDetailsService
{
    private readonly ILoyaltyProgramApi _api;
    private readonly IRequestExecutor _requestExecutor;
    private readonly ITokenService _tokenService;

    public TransactionDetailsService(ITokenService tokenService, ILoyaltyProgramApi api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
        _tokenService = tokenService;
    }
    
    public async Task<Result<LoyaltyTransactionDetails, DomainError>> GetTransactionDetails(string transactionId)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<LoyaltyTransactionDetails, DomainError>(tokenResult.Error);
        }
        
        // The response DTO is turned into the model by its Map extension, and request errors
        // become base domain errors. The id string is passed to the API unchecked.
        return (await _requestExecutor.Execute(
            (t) => _api.TransactionDetails((string)tokenResult.Value, transactionId, t))
            .ConfigureAwait(false))
            .Map(
                (dto) => dto.Map(),
                (err) => err.ToBaseDomainError());
    }
}
