/*
 * Sends three kinds of transfer through the loyalty program API: points to another user by phone
 * number, stamps to another user, and points to the fund. Each method first reads the saved token.
 * If that fails, it returns a PointsTransactionError wrapping the token error and never calls the
 * API. Otherwise it runs the call through the request executor, passes a successful response
 * through unchanged, and wraps a converted request error in PointsTransactionError.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Custom;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.Services;

public class PointsTransferService : IPointsTransferService
{
    private readonly ILoyaltyProgramApi _loyaltyProgramApi;
    private readonly ITokenService      _tokenService;
    private readonly IRequestExecutor _requestExecutor;

    public PointsTransferService(ILoyaltyProgramApi loyaltyProgramApi, ITokenService tokenService, IRequestExecutor requestExecutor)
    {
        _loyaltyProgramApi = loyaltyProgramApi;
        _tokenService      = tokenService;
        _requestExecutor   = requestExecutor;
    }
    
    public async Task<Result<PointsTransferResponseDto, PointsTransactionError>> PointsTransferToAnotherUserAsync(long phoneNumber, int amount)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        
        if (tokenResult.IsFailure)
        {
            return Result.Failure<PointsTransferResponseDto, PointsTransactionError>(new PointsTransactionError(tokenResult.Error));
        }
        
        // The token reaches the API through its explicit string conversion. The amount is an int,
        // so only whole numbers can be sent.
        var result = await _requestExecutor.Execute(
                (t) => _loyaltyProgramApi.PointsTransferToAnotherUser((string)tokenResult.Value, phoneNumber, amount, t))
            .ConfigureAwait(false);

        // The first mapping keeps the success DTO as it is. The second wraps the base domain
        // error, so every failure from this method has the same error type.
        return result.Map(
            (dto) => dto,
            (err) => new PointsTransactionError(err.ToBaseDomainError()));
    }

    public async Task<Result<PointsTransferResponseDto, PointsTransactionError>> StampsTransferToAnotherUserAsync(long phoneNumber, int amount)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        
        if (tokenResult.IsFailure)
        {
            return Result.Failure<PointsTransferResponseDto, PointsTransactionError>(new PointsTransactionError(tokenResult.Error));
        }
        
        // Same flow as the points transfer, except that the fixed type code STAMP_PT is sent along
        // with the phone number and amount.
        var result = await _requestExecutor.Execute(
                (t) => _loyaltyProgramApi.StampsTransferToAnotherUser((string)tokenResult.Value, phoneNumber, amount, "STAMP_PT", t))
            .ConfigureAwait(false);

        return result.Map(
            (dto) => dto,
            (err) => new PointsTransactionError(err.ToBaseDomainError()));
    }
    
    /// <summary>
    /// Takes no recipient; only the token and amount reach the API.
    /// </summary>
    public async Task<Result<PointsTransferResponseDto, PointsTransactionError>> PointsTransferToLanmerioFund(int amount)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<PointsTransferResponseDto, PointsTransactionError>(new PointsTransactionError(tokenResult.Error));
        }

        var result = await _requestExecutor.Execute(
                (t) => _loyaltyProgramApi.PointsTransferToLanmerioFund((string)tokenResult.Value, amount, t))
            .ConfigureAwait(false);

        return result.Map(
            (dto) => dto,
            (err) => new PointsTransactionError(err.ToBaseDomainError()));
    }
}
