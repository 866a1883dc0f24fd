using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Networking;

namespace Lanmerio.Common.Reviews;

/// <summary>
/// Posts a review to the external reviews service under the brand's client id and the product
/// article.
/// </summary>
public class ReviewsMneniyaService
{
    private readonly IReviewsMneniyaApi _reviewsMneniyaApi;
    private readonly IRequestExecutor _requestExecutor;

    public ReviewsMneniyaService(IReviewsMneniyaApi reviewsMneniyaApi, IRequestExecutor requestExecutor)
    {
        _reviewsMneniyaApi = reviewsMneniyaApi;
        _requestExecutor = requestExecutor;
    }

    public async Task<Result<AddReviewResponseDto, DomainError>> AddReview(string clientId, string sku, AddReviewRequestDto body)
    {
        var result = await _requestExecutor.Execute(t => _reviewsMneniyaApi.AddReview(clientId, sku, body, t)).ConfigureAwait(false);
        return result.MapError(err => err.ToBaseDomainError());
    }
}
