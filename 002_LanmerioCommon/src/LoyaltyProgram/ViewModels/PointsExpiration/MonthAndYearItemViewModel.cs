/*
 * Feed header for one month: it keeps the given date as OperationTime and that date's
 * ToMonthAndYear text as Text.
 */
using System;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration;

public class MonthAndYearItemViewModel : FeedItemViewModel
{
    public MonthAndYearItemViewModel(DateTime dateTime)
    {
        OperationTime = dateTime;

        Text = dateTime.ToMonthAndYear();
    }

    public string Text { get; }
    
    public DateTime OperationTime { get; }
}
