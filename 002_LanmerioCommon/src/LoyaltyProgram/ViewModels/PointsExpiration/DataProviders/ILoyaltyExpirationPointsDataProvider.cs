/*
 * Declares a provider that yields the points expiration history as FeedItemViewModel items, or a
 * DomainError on failure.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration.DataProviders;

public interface ILoyaltyExpirationPointsDataProvider
{
    Task<Result<IEnumerable<FeedItemViewModel>, DomainError>> GetHistoryAsync();
}
