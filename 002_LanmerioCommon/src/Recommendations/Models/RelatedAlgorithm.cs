using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.DTO;
using CSharpFunctionalExtensions;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Recommendations.Models;

/// <summary>
/// Алгоритм "Сопутствующие товары"
/// </summary>
public sealed class RelatedAlgorithm : IAlgorithm
{
    /// <inheritdoc />
    public string Name => "Сопутствующие товары";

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
    /// <param name="productIds">Данные о товаре</param>
    /// <param name="stockId">Данные о товаре</param>
    public RelatedAlgorithm(string[] productIds, string stockId)
    {
        StockId = stockId;
        ProductIds = productIds;
    }

    /// <inheritdoc />
    public Task<Result<RecommendationResponse, DomainError>> MapRequest(IRecommendationApiService apiService, string sessionId, CancellationToken token) =>
        apiService.Related(sessionId, StockId, ProductIds, token);

    /// <inheritdoc />
    public string GetCacheKey()
    {
        // Only a single product gets a key, in the form "related_{productId}_{stockId}". The store
        // id keeps each store's results apart.
        if (ProductIds.Length == 1)
            return $"related_{ProductIds[0]}_{StockId}";
        // An empty product list or several products give a null key, so those results are not
        // cached by key.
        return null;
    }
}
