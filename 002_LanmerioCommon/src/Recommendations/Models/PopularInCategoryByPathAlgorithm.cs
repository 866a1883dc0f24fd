using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.DTO;
using CSharpFunctionalExtensions;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Recommendations.Models;

/// <summary>
/// Алгоритм "Популярные товары" в категории
/// </summary>
public sealed class PopularInCategoryByPathAlgorithm : IAlgorithm
{
    /// <inheritdoc />
    public string Name => "Популярные товары для экрана категорий";

    /// <summary>
    /// Пути в дереве категорий
    /// </summary>
    public string[] CategoryPaths { get; }

    /// <summary>
    /// Id магазина
    /// </summary>
    public string StockId { get; }

    /// <summary>
    /// .ctor
    /// </summary>
    /// <param name="categoryPaths">Пути в дереве категорий</param>
    /// <param name="stockId">Данные о товаре</param>
    public PopularInCategoryByPathAlgorithm(string[] categoryPaths, string stockId)
    {
        CategoryPaths = categoryPaths;
        StockId = stockId;
    }

    /// <inheritdoc />
    public Task<Result<RecommendationResponse, DomainError>> MapRequest(IRecommendationApiService apiService, string sessionId, CancellationToken token) =>
        apiService.PopularInCategoryByPath(sessionId, StockId, CategoryPaths, token);

    /// <inheritdoc />
    public string GetCacheKey()
    {
        // Only a single category path gets a key, in the form "popular_cat_{path}_{stockId}". The
        // path text goes into the key unchanged.
        if (CategoryPaths.Length == 1)
            return $"popular_cat_{CategoryPaths[0]}_{StockId}";
        // An empty path list or several paths give no key, so those results are not cached by key.
        return null;
    }
}
