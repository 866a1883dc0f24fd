/*
 * Loads promotions by region, store and segments, and extra promotions by region only, each
 * wrapped in a Result carrying a DomainError on failure.
 */
using Lanmerio.Common.Base.Errors.Domain;
using CSharpFunctionalExtensions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanmerio.Common.AdminTool
{
    public interface IPromotionRepository
    {
        Task<Result<List<Promotion>, DomainError>> Promotions(string regionFiasId, string storeId, List<string> segments);
        Task<Result<List<ExtraPromotion>, DomainError>> ExtraPromotions(string regionFiasId);
    }
}
