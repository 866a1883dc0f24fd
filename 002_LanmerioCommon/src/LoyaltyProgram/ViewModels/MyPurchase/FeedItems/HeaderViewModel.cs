/*
 * Holds the filter header of the purchase history feed: the list of filter chips and the chip
 * currently active.
 */
using System.Collections.Generic;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;

public class HeaderViewModel : FeedItemViewModel
{
    private IEnumerable<FilterItemViewModel> _filters;
    private FilterItemViewModel _activeFilter;

    public HeaderViewModel()
    {
        // Starts with an empty array, so Filters is never null before the owner assigns it.
        Filters = new FilterItemViewModel[0];
    }

    public string OperationType => "Тип операции";

    public IEnumerable<FilterItemViewModel> Filters
    {
        get => _filters;
        internal set
        {
            // Equals compares collection references, so a new collection with the same chips still
            // raises a notification.
            if (Equals(_filters, value))
                return;

            _filters = value;
            RaisePropertyChanged(nameof(Filters));
        }
    }

    public FilterItemViewModel ActiveFilter
    {
        get => _activeFilter;
        internal set
        {
            if (Equals(_activeFilter, value))
                return;

            _activeFilter = value;
            RaisePropertyChanged(nameof(ActiveFilter));
        }
    }
}
