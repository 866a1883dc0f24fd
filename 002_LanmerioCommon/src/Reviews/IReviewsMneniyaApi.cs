/*
 * Refit client that posts a product review, with the client id and SKU as path segments; a failed
 * response throws Refit's ApiException.
 */
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Reviews;

public interface IReviewsMneniyaApi
{
    [Post("/v2.1/clients/{clientId}/reviews/Product/{sku}")]
    Task<AddReviewResponseDto> AddReview(string clientId, 
        string sku, 
        [Body] AddReviewRequestDto body, 
        CancellationToken token = default);
}
