using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.DTO;
using CSharpFunctionalExtensions;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Recommendations.Models;

/// <summary>
/// Алгоритм "Альтернативные товары"
/// </summary>
public sealed class AlternativesAlgorithm : IAlgorithm
{
    /// <inheritdoc />
    public string Name => "Альтернативные товары";

    /// <summary>
    /// Id магазина
    /// </summary>
    public string StockId { get; }

    /// <summary>
    /// Ids товаров
    /// </summary>
    public string[] ProductIds { get; }

    /// <summary>
    /// .ctor
    /// </summary>
    /// <param name="productId">Данные о товаре</param>
    /// <param name="stockId">Данные о товаре</param>
    public AlternativesAlgorithm(string productId, string stockId)
    {
        StockId = stockId;
        // A single product is wrapped in a one-element array, so this constructor always yields a
        // cacheable key.
        ProductIds = new[] { productId };
    }

    /// <summary>
    /// .ctor
    /// </summary>
    /// <param name="productIds">Данные о товаре</param>
    /// <param name="stockId">Данные о товаре</param>
    public AlternativesAlgorithm(string[] productIds, string stockId)
    {
        StockId = stockId;
        ProductIds = productIds;
    }

    /// <inheritdoc />
    public Task<Result<RecommendationResponse, DomainError>> MapRequest(IRecommendationApiService apiService, string sessionId, CancellationToken token) =>
        apiService.Alternatives(sessionId, StockId, ProductIds, token);

    /// <inheritdoc />
    public string GetCacheKey()
    {
        // A cache key is built only when there is exactly one product, giving a key such as
        // "alternatives_{productId}_{stockId}". The store id is part of the key, so each store's
        // results are cached separately.
        if (ProductIds.Length == 1)
            return $"alternatives_{ProductIds[0]}_{StockId}";
        // Zero products or several products give no key, so these results are not cached by key.
        return null;
    }
}
