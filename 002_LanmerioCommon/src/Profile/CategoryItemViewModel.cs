/*
 * Holds a category title and a selected flag for binding, and raises a property-change
 * notification only when either value actually changes.
 */
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Profile;

public class CategoryItemViewModel : BaseItemViewModel
{
    public CategoryItemViewModel(string title)
    {
        Title = title;
    }

    private bool _selected;

    public bool Selected
    {
        get => _selected;
        set
        {
            if (_selected == value)
                return;
            _selected = value;
            RaisePropertyChanged();
        }
    }

    private string _title;

    public string Title
    {
        get => _title;
        set
        {
            // Ordinal comparison treats titles that differ only in case as distinct, and two nulls
            // count as equal.
            if (string.Equals(_title, value, StringComparison.Ordinal))
                return;
            _title = value;
            RaisePropertyChanged();
        }
    }
}
