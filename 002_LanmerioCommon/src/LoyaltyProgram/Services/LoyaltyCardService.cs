/*
 * Wraps the loyalty-card API calls for card codes, blocking, reissue and enrollment. Each method
 * first awaits SavedToken80 and returns its error unchanged if it fails, so no request is sent
 * without a token. It then runs the API call through the request executor and maps the result: the
 * success DTO becomes a domain value or Unit, and a transport error becomes a DomainError.
 * Blocking and enrollment request bodies come from the requests provider. Only GetLoyaltyCode
 * accepts a caller timeout and cancellation token.
 */
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Mappers;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.Services.Infrastructure;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.Services;

public class LoyaltyCardService : ILoyaltyCardService
{
    /// <summary>
    /// The API client, the executor and the token service are used by every method. The requests
    /// provider only builds bodies for blocking and enrollment.
    /// </summary>
    private readonly ILoyaltyProgramApi _api;
    private readonly IRequestExecutor _requestExecutor;
    private readonly ILoyaltyProgramRequestsProvider _requestsProvider;
    private readonly ITokenService _tokenService;

    public LoyaltyCardService(
        ILoyaltyProgramRequestsProvider requestsProvider,
        ILoyaltyProgramApi api,
        IRequestExecutor requestExecutor,
        ITokenService tokenService)
    {
        _requestsProvider = requestsProvider;
        _api = api;
        _requestExecutor = requestExecutor;
        _tokenService = tokenService;
    }

    public async Task<Result<LoyaltyCardEntity, DomainError>> GetLoyaltyCode(
        CancellationToken token, int timeout)
    {
        // The token is a precondition for the request. Its Value is dereferenced below only after
        // IsFailure has been checked.
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);

        if (tokenResult.IsFailure)
        {
            // The token error is passed through as-is rather than mapped, so callers see the token
            // service's own DomainError.
            return Result.Failure<LoyaltyCardEntity, DomainError>(tokenResult.Error);
        }

        // The executor supplies ct to the API call and applies the caller's timeout together with
        // the caller's cancellation token.
        var result = await _requestExecutor.ExecuteWithCustomTimeout(
            ct => _api.QrCode(tokenResult.Value!.Token, ct), timeout, token).ConfigureAwait(false);

        // Success maps through the DTO's Map extension into a LoyaltyCardEntity. Any executor
        // error is turned into a DomainError by ToBaseDomainError.
        return result.Map(dto => dto.Map(), err => err.ToBaseDomainError());
    }
    
    public async Task<Result<Unit, DomainError>> BlockCardAsync()
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);

        if (tokenResult.IsFailure)
        {
            return Result.Failure<Unit, DomainError>(tokenResult.Error);
        }
        
        // This call takes no caller cancellation token. The block body is built fresh by the
        // requests provider on each call.
        var result = await _requestExecutor.Execute(
            ct => _api.BlockCard(tokenResult.Value!.Token, _requestsProvider.GetLoyaltyCardBlockDto(), ct)).ConfigureAwait(false);

        // The response payload is discarded and success is reported as Unit.Default.
        return result.Map(
            dto => Unit.Default,
            err => err.ToBaseDomainError());
    }
    
    public async Task<Result<Unit, DomainError>> BlockAndReissueCardAsync(string cardNumber, string cardCvvNamber)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);

        if (tokenResult.IsFailure)
        {
            return Result.Failure<Unit, DomainError>(tokenResult.Error);
        }

        var result = await _requestExecutor.Execute(
            ct => _api.BlockAndReissueCard(tokenResult.Value!.Token, cardNumber, cardCvvNamber, ct)).ConfigureAwait(false);

        return result.Map(
            dto => Unit.Default,
            err =>
            {
                // The status code is compared as an int. A 403 response becomes
                // CvvOrCardNumberInvalid; any other status, such as 500, or any non-status error
                // goes through the generic mapping.
                if (err is UnsuccessfulStatusCodeError statusCodeError && (int)statusCodeError.StatusCode == 403)
                {
                    return new Base.Errors.Domain.CvvOrCardNumberInvalid();
                }

                return err.ToBaseDomainError();
            });
    }

    public async Task<Result<LoyaltyEnrollmentModel, DomainError>> EnrollVirtualCard()
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        
        if (tokenResult.IsFailure)
        {
            return Result.Failure<LoyaltyEnrollmentModel, DomainError>(tokenResult.Error);
        }
        
        // Virtual enrollment sends a body that the provider builds without any card data.
        var result = await _requestExecutor.Execute(
            ct => _api.Enrollment(tokenResult.Value!.Token, _requestsProvider.GetVirtualCardEnrollmentDto(), ct)).ConfigureAwait(false);
        
        // Only LoyaltyId is kept from the response.
        return result.Map(
            dto => new LoyaltyEnrollmentModel(dto.LoyaltyId),
            err => err.ToBaseDomainError());
    }
    
    public async Task<Result<LoyaltyEnrollmentModel, DomainError>> EnrollPlasticCard(LoyaltyCardEntity card)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);

        if (tokenResult.IsFailure)
        {
            return Result.Failure<LoyaltyEnrollmentModel, DomainError>(tokenResult.Error);
        }
        
        // The plastic card entity is passed to the provider to build the enrollment body.
        var result = await _requestExecutor.Execute(
            ct => _api.Enrollment(tokenResult.Value!.Token, _requestsProvider.GetPlasticCardEnrollmentDto(card), ct)).ConfigureAwait(false);
        
        return result.Map(
            dto => new LoyaltyEnrollmentModel(dto.LoyaltyId),
            err =>
            {
                // The same 403 rule as in BlockAndReissueCardAsync applies, so a rejected plastic
                // card surfaces as CvvOrCardNumberInvalid.
                if (err is UnsuccessfulStatusCodeError statusCodeError && (int)statusCodeError.StatusCode == 403)
                {
                    return new Base.Errors.Domain.CvvOrCardNumberInvalid();
                }
                
                return err.ToBaseDomainError();
            });

    }
}
