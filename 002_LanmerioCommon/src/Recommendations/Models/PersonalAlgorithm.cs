/*
 * Personal recommendation algorithm bound to one stock id. MapRequest forwards the session id, the
 * stored StockId and the token to IRecommendationApiService.Personal and returns that task as is.
 * GetCacheKey yields personal_ plus the stock id, so instances with the same stock id share one
 * key; for example, stock 42 gives personal_42.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.DTO;
using CSharpFunctionalExtensions;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Recommendations.Models;

/// <summary>
/// Алгоритм персональных рекомендаций
/// </summary>
public sealed class PersonalAlgorithm : IAlgorithm
{
    /// <inheritdoc />
    public string Name => "Персональные рекомендации";

    /// <summary>
    /// Id магазина
    /// </summary>
    public string StockId { get; }

    /// <summary>
    /// .ctor
    /// </summary>
    /// <param name="stockId">Данные о товаре</param>
    public PersonalAlgorithm(string stockId)
    {
        StockId = stockId;
    }

    /// <inheritdoc />
    public Task<Result<RecommendationResponse, DomainError>> MapRequest(IRecommendationApiService apiService, string sessionId, CancellationToken token) =>
        apiService.Personal(sessionId, StockId, token);

    /// <inheritdoc />
    public string GetCacheKey() => $"personal_{StockId}";
}
