/*
 * One recommendation strategy: it has a name, a stock id and a cache key, and its MapRequest runs
 * its query through the given IRecommendationApiService for a session.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.DTO;
using CSharpFunctionalExtensions;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Recommendations.Models
{
    public interface IAlgorithm
    {
        string Name { get; }
        string StockId { get; }
        Task<Result<RecommendationResponse, DomainError>> MapRequest(IRecommendationApiService apiService, string sessionId, CancellationToken token);
        string GetCacheKey();
    }
}
