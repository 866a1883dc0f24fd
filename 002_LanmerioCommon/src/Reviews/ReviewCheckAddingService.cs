using System.Threading.Tasks;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.Reviews;

/// <summary>
/// Asks the store backend whether the signed-in customer may review a product bought in the given
/// channel.
/// </summary>
public class ReviewCheckAddingService
{
    private readonly IReviewsEcomApi _reviewsEcomApi;
    private readonly IRequestExecutor _requestExecutor;
    private readonly ITokenService _tokenService;

    public ReviewCheckAddingService(IReviewsEcomApi reviewsEcomApi, IRequestExecutor requestExecutor, ITokenService tokenService)
    {
        _reviewsEcomApi = reviewsEcomApi;
        _requestExecutor = requestExecutor;
        _tokenService = tokenService;
    }

    /// <summary>
    /// False without a saved token, for a gima id that is not a number, or when the check fails or
    /// answers anything but can_review.
    /// </summary>
    public async Task<bool> CanAddReview(string gimaId, Channel channel)
    {
        if (!int.TryParse(gimaId, out var id))
            return false;

        var token = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (token.IsFailure)
            return false;

        var channelValue = channel == Channel.Offline ? "offline" : "online";
        var result = await _requestExecutor.Execute(t => _reviewsEcomApi.CheckAdding(token.Value.Token, id, channelValue, t)).ConfigureAwait(false);

        return result.IsSuccess && result.Value.Data?.Result == CheckAddingStatus.CanReview;
    }
}
