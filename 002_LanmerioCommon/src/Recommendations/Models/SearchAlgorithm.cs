using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.DTO;
using CSharpFunctionalExtensions;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Recommendations.Models;

/// <summary>
/// Алгоритм "Рекомендаций по поиску"
/// </summary>
public sealed class SearchAlgorithm : IAlgorithm
{
    /// <inheritdoc />
    public string Name => "Поисковые рекомендации";

    /// <summary>
    /// Id магазина
    /// </summary>
    public string StockId { get; }

    /// <summary>
    /// Строка поиска
    /// </summary>
    public string SearchPhrase { get; }

    /// <summary>
    /// .ctor
    /// </summary>
    /// <param name="searchPhrase">Фраза поиска</param>
    /// <param name="stockId">Данные о товаре</param>
    public SearchAlgorithm(string searchPhrase, string stockId)
    {
        // This algorithm's cache key is always null, whatever the phrase or store, so search
        // recommendations are always requested again.
        StockId = stockId;
        SearchPhrase = searchPhrase;
    }

    /// <inheritdoc />
    public Task<Result<RecommendationResponse, DomainError>> MapRequest(IRecommendationApiService apiService, string sessionId, CancellationToken token) =>
        apiService.Search(sessionId, StockId, SearchPhrase, token);

    /// <inheritdoc />
    public string GetCacheKey() => null;
}
