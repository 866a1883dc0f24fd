/*
 * Represents one sort option with a fixed Title and Value and a mutable IsSelected flag, which
 * SearchSortsViewModel sets by comparing Value.
 */
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Ecom.Search
{
    public class SortItemViewModel : ElementViewModel
    {
        private bool _isSelected;

        public SortItemViewModel(string title, string value, bool isSelected = false)
        {
            Title = title;
            Value = value;
            IsSelected = isSelected;
        }

        public bool IsSelected
        {
            get => _isSelected;
            // Raises a change only when the flag actually flips, so the apply loop's writes to
            // unchanged items send no notifications.
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                RaisePropertyChanged();
            }
        }

        public string Title { get; }

        public string Value { get; }
    }
}
