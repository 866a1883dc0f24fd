using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.DTO;
using CSharpFunctionalExtensions;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Recommendations.Models;

/// <summary>
/// Алгоритм, вычисляющий рекомендации для просмотренных товаров
/// </summary>
public sealed class PersonalViewedAlgorithm : IAlgorithm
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
    public PersonalViewedAlgorithm(string stockId)
    {
        // The cache key is "personal_viewed_{stockId}". Its prefix keeps it apart from the
        // "personal_" and "personal_ordered_" entries for the same store.
        StockId = stockId;
    }

    /// <inheritdoc />
    public Task<Result<RecommendationResponse, DomainError>> MapRequest(IRecommendationApiService apiService, string sessionId, CancellationToken token) =>
        apiService.PersonalViewed(sessionId, StockId, token);

    /// <inheritdoc />
    public string GetCacheKey() => $"personal_viewed_{StockId}";
}
