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
public sealed class PopularInCategoryAlgorithm : IAlgorithm
{
    /// <inheritdoc />
    public string Name => "Популярные товары для экрана категорий";

    /// <summary>
    /// Id категории
    /// </summary>
    public string[] CategoryIds { get; }

    /// <summary>
    /// Id магазина
    /// </summary>
    public string StockId { get; }

    /// <summary>
    /// .ctor
    /// </summary>
    /// <param name="categoryIds">Данные о товаре</param>
    /// <param name="stockId">Данные о товаре</param>
    public PopularInCategoryAlgorithm(string[] categoryIds, string stockId)
    {
        CategoryIds = categoryIds;
        StockId = stockId;
    }

    /// <inheritdoc />
    public Task<Result<RecommendationResponse, DomainError>> MapRequest(IRecommendationApiService apiService, string sessionId, CancellationToken token) =>
        apiService.PopularInCategory(sessionId, StockId, CategoryIds, token);

    /// <inheritdoc />
    public string GetCacheKey()
    {
        // Only a single category gets a key, in the form "popular_cat_{categoryId}_{stockId}". An
        // empty category array or several categories fall through to null, and those results are
        // not cached by key.
        if (CategoryIds.Length == 1)
            return $"popular_cat_{CategoryIds[0]}_{StockId}";
        // A null key here covers both an empty category list and a list with more than one
        // category.
        return null;
    }
}
