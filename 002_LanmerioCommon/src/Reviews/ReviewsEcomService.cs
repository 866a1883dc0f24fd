/*
 * Sends the customer's review photos and the review itself to the store backend. Each call first
 * reads the saved token through SavedToken80 and passes it to the API. A missing token ends the
 * call with the token's own error, and no request is made. A request error is mapped through
 * ToBaseDomainError, so callers get a DomainError in both cases.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Refit;

namespace Lanmerio.Common.Reviews;

/// <summary>
/// Sends the customer's review and its photos to the store backend.
/// </summary>
public class ReviewsEcomService
{
    private readonly IReviewsEcomApi _reviewsEcomApi;
    private readonly IRequestExecutor _requestExecutor;
    private readonly ITokenService _tokenService;

    public ReviewsEcomService(IReviewsEcomApi reviewsEcomApi, IRequestExecutor requestExecutor, ITokenService tokenService)
    {
        _reviewsEcomApi = reviewsEcomApi;
        _requestExecutor = requestExecutor;
        _tokenService = tokenService;
    }

    public async Task<Result<UploadImagesResponseDto, DomainError>> UploadImages(IEnumerable<StreamPart> streams)
    {
        var token = await _tokenService.SavedToken80().ConfigureAwait(false);
        // The token failure is already a DomainError and is passed on unchanged.
        if (token.IsFailure)
            return Result.Failure<UploadImagesResponseDto, DomainError>(token.Error);

        // Photo uploads go through the executor's extended-timeout path, while Create uses plain
        // Execute.
        var result = await _requestExecutor.ExecuteWithExtendedTimeout(t => _reviewsEcomApi.UploadImages(token.Value.Token, streams, t)).ConfigureAwait(false);
        return result.MapError(err => err.ToBaseDomainError());
    }

    public async Task<Result<AddReviewResponseDto, DomainError>> Create(ReviewCreateRequestDto body)
    {
        var token = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (token.IsFailure)
            return Result.Failure<AddReviewResponseDto, DomainError>(token.Error);

        // The body is sent as given, with only the token added alongside it.
        var result = await _requestExecutor.Execute(t => _reviewsEcomApi.Create(token.Value.Token, body, t)).ConfigureAwait(false);
        return result.MapError(err => err.ToBaseDomainError());
    }
}
