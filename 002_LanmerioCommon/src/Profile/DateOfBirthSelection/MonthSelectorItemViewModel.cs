/*
 * Month item for the picker that shows its number as a short month name. Like the day item, it
 * ignores taps while IsEnabled is false, which is its default.
 */
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;
using Lanmerio.Common.Profile.DateOfBirthSelection.Items.Contracts;
using Lanmerio.Common.Profile.Enums;
using Lanmerio.Common.Profile.Extensions;
using System;

namespace Lanmerio.Common.Profile.DateOfBirthSelection;

public class MonthSelectorItemViewModel : BaseDateSelectorItemViewModel, IEnablable
{
    public MonthSelectorItemViewModel(
        int month,
        bool isSelected,
        Action<DateSelectorItemDatePart, int> itemSelectedHandler)
        : base(DateSelectorItemDatePart.Month, month, isSelected, itemSelectedHandler)
    {
    }

    /// <summary>
    /// Values outside 1 to 12 get an empty title.
    /// </summary>
    public override string Title
    {
        get => CalendarExtensions.GetMonthTitle(DatePartValue);
    }

    private bool _isEnabled;

    public bool IsEnabled
    {
        get => _isEnabled;

        set
        {
            if (_isEnabled == value)
            {
                return;
            }

            _isEnabled = value;
            RaisePropertyChanged(nameof(IsEnabled));
        }
    }

    /// <summary>
    /// The enabled check comes first, so a disabled month never reaches the handler, even when it
    /// is not selected.
    /// </summary>
    public override void OnItemsSelected(FeedItemViewModel item, int position)
    {
        if (!IsEnabled)
        {
            return;
        }
        base.OnItemsSelected(item, position);
    }
}
