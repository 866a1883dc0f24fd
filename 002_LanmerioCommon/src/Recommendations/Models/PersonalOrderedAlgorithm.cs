using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.DTO;
using CSharpFunctionalExtensions;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Recommendations.Models;

/// <summary>
/// Алгоритм персональных рекомендаций по мотивам заказанных товаров
/// </summary>
public sealed class PersonalOrderedAlgorithm : IAlgorithm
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
    public PersonalOrderedAlgorithm(string stockId)
    {
        // The cache key is "personal_ordered_{stockId}". Its prefix differs from the plain
        // personal and viewed keys, so the three algorithms never share a cache entry for the same
        // store.
        StockId = stockId;
    }

    /// <inheritdoc />
    public Task<Result<RecommendationResponse, DomainError>> MapRequest(IRecommendationApiService apiService, string sessionId, CancellationToken token) =>
        apiService.PersonalOrdered(sessionId, StockId, token);

    /// <inheritdoc />
    public string GetCacheKey() => $"personal_ordered_{StockId}";
}
