/*
 * Builds a feed row that labels a group of operations by their date. The label is "Сегодня" for
 * today, or the day and month otherwise.
 */
using System;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;

public class DateItemViewModel : FeedItemViewModel
{
    public DateTime OperationTime;

    public DateItemViewModel(DateTime dateTime)
    {
        OperationTime = dateTime;
        // Text is computed once, here. Changing OperationTime later, or crossing midnight, does
        // not update it.
        Text = GetDateName(OperationTime);
    }

    public string Text { get; }

    private string GetDateName(DateTime dateTime)
    {
        if (dateTime.Date == DateTime.Now.Date)
        {
            return $"Сегодня";
        }

        return dateTime.ToDayAndMonth();
    }
}
