/*
 * Fetches recommendation lists from the recommendation API and turns each HTTP answer into a
 * Result. Every public method only binds its arguments into a lambda for the matching
 * IRecommendationApi call and passes it to Get. Get runs that lambda through the request executor,
 * so all endpoints share one path. That path checks, in order, for a transport failure, a
 * non-success status and an unreadable body, and on success returns the items with the cache
 * lifetime.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Recommendations.API.DTO;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;

namespace Lanmerio.Common.Recommendations.API;

/// <inheritdoc />
public class RecommendationApiService : IRecommendationApiService
{
    private readonly IRecommendationApi _api;
    private readonly IRequestExecutor _requestExecutor;

    public RecommendationApiService(IRecommendationApi api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
    }

    /// <summary>
    /// The API call takes the token that the executor passes to the lambda, not the token given
    /// here directly.
    /// </summary>
    public Task<Result<RecommendationResponse, DomainError>> Personal(string sessionId, string stockId, CancellationToken token = default) =>
        Get(ct => _api.PersonalRecommendations(sessionId, stockId, ct), token);

    public Task<Result<RecommendationResponse, DomainError>> Related(string sessionId, string stockId, string[] productIds, CancellationToken token = default) =>
        Get(ct => _api.Related(sessionId, stockId, productIds, ct), token);

    public Task<Result<RecommendationResponse, DomainError>> Alternatives(string sessionId, string stockId, string[] productIds, CancellationToken token = default) =>
        Get(ct => _api.Alternatives(sessionId, stockId, productIds, ct), token);

    public Task<Result<RecommendationResponse, DomainError>> Popular(string sessionId, string stockId, CancellationToken token = default) =>
        Get(ct => _api.Popular(sessionId, stockId, ct), token);

    public Task<Result<RecommendationResponse, DomainError>> Search(string sessionId, string stockId, string searchPhrase, CancellationToken token = default) =>
        Get(ct => _api.Search(sessionId, stockId, searchPhrase, ct), token);

    public Task<Result<RecommendationResponse, DomainError>> PopularInCategory(string sessionId, string stockId, string[] categoryIds, CancellationToken token = default) =>
        Get(ct => _api.PopularInCategory(sessionId, stockId, categoryIds, ct), token);

    public Task<Result<RecommendationResponse, DomainError>> PopularInCategoryByPath(string sessionId, string stockId, string[] categoryPaths, CancellationToken token = default) =>
        Get(ct => _api.PopularInCategoryByPath(sessionId, stockId, categoryPaths, ct), token);

    public Task<Result<RecommendationResponse, DomainError>> PersonalViewed(string sessionId, string stockId, CancellationToken token = default) =>
        Get(ct => _api.PersonalViewed(sessionId, stockId, ct), token);

    public Task<Result<RecommendationResponse, DomainError>> PersonalOrdered(string sessionId, string stockId, CancellationToken token = default) =>
        Get(ct => _api.PersonalOrdered(sessionId, stockId, ct), token);

    /// <summary>
    /// The body is the array of recommended items; the Cache-Control max-age, when present, tells
    /// how long the answer may be cached. A failed status or an unreadable body is an error.
    /// </summary>
    private async Task<Result<RecommendationResponse, DomainError>> Get(Func<CancellationToken, Task<HttpResponseMessage>> call, CancellationToken token)
    {
        // A transport-level failure from the executor is returned as a domain error without any
        // response being looked at.
        var result = await _requestExecutor.Execute(call, token).ConfigureAwait(false);
        if (result.IsFailure)
        {
            return Result.Failure<RecommendationResponse, DomainError>(result.Error.ToBaseDomainError());
        }

        var response = result.Value;
        // The body is read before the status check, so the same text serves as the error message
        // of a failed status and as the JSON of a success. Null text falls back to the status name
        // below, or to an empty string for parsing.
        var text = await HttpExtensions.GetContentAsyncSafe(response).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            ServiceError error = new UnknownServiceError { Message = text ?? response.StatusCode.ToString() };
            return Result.Failure<RecommendationResponse, DomainError>(error.ToBaseDomainError());
        }

        RecommendationResponse.Item[] items;
        try
        {
            // Newtonsoft gives null for an empty string instead of throwing, and the items ??
            // below turns that null into an empty array. Malformed JSON throws JsonException and
            // is reported as an API contract error.
            items = JsonConvert.DeserializeObject<RecommendationResponse.Item[]>(text ?? string.Empty);
        }
        catch (JsonException e)
        {
            ServiceError error = new ApiContractError { Exception = e, Message = e.Message };
            return Result.Failure<RecommendationResponse, DomainError>(error.ToBaseDomainError());
        }

        // CacheTime is null when the response has no Cache-Control header or no max-age in it;
        // max-age=300, for example, gives five minutes.
        return Result.Success<RecommendationResponse, DomainError>(
            new RecommendationResponse(items ?? Array.Empty<RecommendationResponse.Item>(), response.Headers.CacheControl?.MaxAge));
    }
}
