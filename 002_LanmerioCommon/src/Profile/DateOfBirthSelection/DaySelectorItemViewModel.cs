/*
 * Day item for the picker that can be disabled. IsEnabled starts false, so a tap on a new or
 * disabled day is dropped before the base class checks the selection and calls the handler. The
 * flag raises a notification only when it actually changes.
 */
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;
using Lanmerio.Common.Profile.DateOfBirthSelection.Items.Contracts;
using Lanmerio.Common.Profile.Enums;
using System;

namespace Lanmerio.Common.Profile.DateOfBirthSelection;

public class DaySelectorItemViewModel : BaseDateSelectorItemViewModel, IEnablable
{
    public DaySelectorItemViewModel(
        int day,
        bool isSelected,
        Action<DateSelectorItemDatePart, int> itemSelectedHandler)
        : base(DateSelectorItemDatePart.Day, day, isSelected, itemSelectedHandler)
    {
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

    public override void OnItemsSelected(FeedItemViewModel item, int position)
    {
        if (!IsEnabled)
        {
            return;
        }
        base.OnItemsSelected(item, position);
    }
}
