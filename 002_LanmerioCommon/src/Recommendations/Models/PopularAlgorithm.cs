using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.DTO;
using CSharpFunctionalExtensions;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Recommendations.Models;

/// <summary>
/// Алгоритм "Популярные товары" на главном экране
/// </summary>
public sealed class PopularAlgorithm : IAlgorithm
{
    /// <inheritdoc />
    public string Name => "Популярные товары для главного экрана";

    /// <summary>
    /// Id магазина
    /// </summary>
    public string StockId { get; }

    /// <summary>
    /// .ctor
    /// </summary>
    /// <param name="stockId">Данные о товаре</param>
    public PopularAlgorithm(string stockId)
    {
        // The cache key is "popular_{stockId}", so each store caches its own popular list. It
        // needs no other input.
        StockId = stockId;
    }

    /// <inheritdoc />
    public Task<Result<RecommendationResponse, DomainError>> MapRequest(IRecommendationApiService apiService, string sessionId, CancellationToken token) =>
        apiService.Popular(sessionId, StockId, token);

    /// <inheritdoc />
    public string GetCacheKey() => $"popular_{StockId}";
}
