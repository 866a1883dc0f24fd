/*
 * Sends analytics events to the recommendation tracking API and reduces each HTTP answer to
 * success or a domain error. Each public method wraps the matching ITrackingApi call in a lambda
 * and hands it to Send, which runs it through the request executor. A call fails in only two ways:
 * a transport failure, or a non-success status. Nothing is read from a successful response, and
 * the Unit it carries is System.Reactive.Unit.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Recommendations.API.Requests;
using CSharpFunctionalExtensions;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.Recommendations.API;

/// <inheritdoc />
public class TrackingApiService : ITrackingApiService
{
    private readonly ITrackingApi _api;
    private readonly IRequestExecutor _requestExecutor;

    public TrackingApiService(ITrackingApi api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
    }

    public Task<Result<Unit, DomainError>> ViewProduct(ProductTrackingRequest request, CancellationToken token) =>
        Send(ct => _api.ViewProduct(request, ct), token);

    public Task<Result<Unit, DomainError>> AddToCart(ProductTrackingRequest request, CancellationToken token) =>
        Send(ct => _api.AddToCart(request, ct), token);

    public Task<Result<Unit, DomainError>> Order(OrderTrackingRequest request, CancellationToken token) =>
        Send(ct => _api.Order(request, ct), token);

    public Task<Result<Unit, DomainError>> ViewCategory(CategoryViewTrackingRequest request, CancellationToken token) =>
        Send(ct => _api.ViewCategory(request, ct), token);

    public Task<Result<Unit, DomainError>> ViewCategoryByPath(CategoryViewByPathTrackingRequest request, CancellationToken token) =>
        Send(ct => _api.ViewCategoryByPath(request, ct), token);

    public Task<Result<Unit, DomainError>> Search(SearchTrackingRequest request, CancellationToken token) =>
        Send(ct => _api.Search(request, ct), token);

    /// <summary>
    /// The whole list goes out in one request, so a single failed status fails every event in the
    /// batch.
    /// </summary>
    public Task<Result<Unit, DomainError>> BatchUpload(IList<BatchItemRequest> request, CancellationToken token) =>
        Send(ct => _api.BatchUpload(request, ct), token);

    /// <summary>
    /// Unlike the product, order, category and search events above, the recommendation events give
    /// their token a default, so callers may leave it out.
    /// </summary>
    public Task<Result<Unit, DomainError>> RecommendationTap(RecomItemInteractionRequest request, CancellationToken token = default) =>
        Send(ct => _api.RecommendationTap(request, ct), token);

    public Task<Result<Unit, DomainError>> RecommendationAddedToBasket(RecomItemInteractionRequest request, CancellationToken token = default) =>
        Send(ct => _api.RecommendationAddedToBasket(request, ct), token);

    public Task<Result<Unit, DomainError>> RecommendationBlockViewed(RecomBlockViewedRequest request, CancellationToken token = default) =>
        Send(ct => _api.RecommendationBlockViewed(request, ct), token);

    /// <summary>
    /// A response without a success status becomes an error carrying the response text (or the
    /// status name when there is none); the body of a success is not read.
    /// </summary>
    private async Task<Result<Unit, DomainError>> Send(Func<CancellationToken, Task<HttpResponseMessage>> call, CancellationToken token)
    {
        // Transport-level failures from the executor become domain errors before any response
        // exists.
        var result = await _requestExecutor.Execute(call, token).ConfigureAwait(false);
        if (result.IsFailure)
        {
            return Result.Failure<Unit, DomainError>(result.Error.ToBaseDomainError());
        }

        var response = result.Value;
        if (!response.IsSuccessStatusCode)
        {
            // The body is read only on failure, to give the error a message. When that read yields
            // null, the status name is used instead, for example "BadRequest".
            var text = await HttpExtensions.GetContentAsyncSafe(response).ConfigureAwait(false);
            ServiceError error = new UnknownServiceError { Message = text ?? response.StatusCode.ToString() };
            return Result.Failure<Unit, DomainError>(error.ToBaseDomainError());
        }

        // Unit.Default is the only value a successful send carries.
        return Result.Success<Unit, DomainError>(Unit.Default);
    }
}
