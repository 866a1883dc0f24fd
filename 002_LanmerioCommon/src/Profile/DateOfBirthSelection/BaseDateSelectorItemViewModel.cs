/*
 * Holds one value of a date part (year, month or day) for a picker list and tracks whether it is
 * selected. A tap on an item that is not selected passes its date part and value to the handler
 * given by the owner. Tapping does not change IsSelected here; the owner sets it.
 */
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;
using Lanmerio.Common.Profile.Enums;
using System;

namespace Lanmerio.Common.Profile.DateOfBirthSelection;

public abstract class BaseDateSelectorItemViewModel : FeedItemViewModel
{
    private readonly DateSelectorItemDatePart _datePart;

    public BaseDateSelectorItemViewModel(
        DateSelectorItemDatePart datePart,
        int datePartValue,
        bool isSelected,
        Action<DateSelectorItemDatePart, int> itemSelectedHandler)
    {
        DatePartValue = datePartValue;
        _datePart = datePart;
        _isSelected = isSelected;
        _itemSelectedHandler = itemSelectedHandler;
    }

    public int DatePartValue { get; }

    private bool _isSelected;

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (_isSelected == value)
            {
                return;
            }

            _isSelected = value;
            RaisePropertyChanged(nameof(IsSelected));
        }
    }

    private readonly Action<DateSelectorItemDatePart, int> _itemSelectedHandler;

    public virtual string Title => DatePartValue.ToString();

    /// <summary>
    /// A tap on the item that is already selected is ignored, so the handler runs only when the
    /// choice would change.
    /// </summary>
    public override void OnItemsSelected(FeedItemViewModel item, int position)
    {
        if (_isSelected)
        {
            return;
        }

        _itemSelectedHandler?.Invoke(_datePart, DatePartValue);
    }
}
