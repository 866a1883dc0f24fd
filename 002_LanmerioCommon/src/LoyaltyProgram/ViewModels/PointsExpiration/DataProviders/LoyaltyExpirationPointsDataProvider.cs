/*
 * Fetches points-expiration records from the expiration service and flattens them into a single
 * feed. GetHistoryAsync passes a service failure straight through. On success it sorts the records
 * by expiration date, groups them by calendar day and then groups the day groups by month.
 * PrepareData walks that nested grouping and emits a month header, then for each day a date header
 * followed by one item per record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.Services;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration.DataProviders;

public class LoyaltyExpirationPointsDataProvider : ILoyaltyExpirationPointsDataProvider
{
    private readonly ILoyaltyPointsExpirationService _loyaltyPointsExpirationService;

    public LoyaltyExpirationPointsDataProvider(
        ILoyaltyPointsExpirationService loyaltyPointsExpirationService)
    {
        _loyaltyPointsExpirationService = loyaltyPointsExpirationService;
    }

    public async Task<Result<IEnumerable<FeedItemViewModel>, DomainError>> GetHistoryAsync()
    {
        Result<IEnumerable<ExpirationPointsEntity>, DomainError> loyaltyCountResult =
            await _loyaltyPointsExpirationService.GetPointsExpirationsAsync();
        
        if (loyaltyCountResult.IsFailure)
            return Result.Failure<IEnumerable<FeedItemViewModel>, DomainError>(loyaltyCountResult.Error);

        // LINQ GroupBy keeps groups in order of first appearance, so sorting first makes months
        // and days come out in ascending order. The month key is the first day of the month:
        // records on 3 and 15 March both get the key 1 March.
        return Result.Success<IEnumerable<FeedItemViewModel>, DomainError>(
            PrepareData(loyaltyCountResult.Value
                .OrderBy(e => e.ExpirationDate)
                .GroupBy(e => e.ExpirationDate.Date)
                .GroupBy(e => new DateTime(e.Key.Year, e.Key.Month, 1))));
    }

    /// <summary>
    /// This is an iterator, so nothing is built until the result is enumerated, and each
    /// enumeration repeats the whole walk.
    /// </summary>
    private static IEnumerable<FeedItemViewModel> PrepareData(
        IEnumerable<IGrouping<DateTime, IGrouping<DateTime, ExpirationPointsEntity>>> groupedData)
    {
        foreach (var yearMonthItems in groupedData)
        {
            yield return new MonthAndYearItemViewModel(yearMonthItems.Key);

            foreach (var dayMonthItems in yearMonthItems)
            {
                yield return new DateItemViewModel(dayMonthItems.Key);

                foreach (var expirationPointsEntity in dayMonthItems)
                {
                    yield return new PointsExpirationItemViewModel(expirationPointsEntity);
                }
            }
        }
    }
}
