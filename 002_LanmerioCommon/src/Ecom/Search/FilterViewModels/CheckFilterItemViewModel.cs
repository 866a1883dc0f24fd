/*
 * Holds the state of a one-tick-box search filter and reports changes to the repository. Only the
 * IsChecked setter notifies on its own. ResetFilter notifies only when asked, and Copy writes the
 * field directly. GetSelectedFilter returns the code with true, or null when unticked, and
 * SetSelectedFilter restores the state from a bool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Ecom.Search.Models;

namespace Lanmerio.Common.Ecom.Search.FilterViewModels;

/// <summary>
/// Search filter with a single tick box; when ticked it is sent as code = true.
/// </summary>
public class CheckFilterItemViewModel : BaseFilterItemViewModel
{
    private const string PROMO_ONLY_CODE = "promo_only";
    private const string PROMO_ONLY_TEXT = "Только со скидкой";
    private const string TEXT_PREFIX = "Только ";

    private bool _isChecked;

    public CheckFilterItemViewModel(SearchProductsRepository repository, SearchFilter filter) : base(repository, filter)
    {
    }

    public string Title => Filter.Name;

    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            // Ignores repeated values, so the repository is told only of real changes.
            if (_isChecked == value)
                return;

            _isChecked = value;
            _repository.OnFilterChanged(this);
        }
    }

    public override Tuple<string, object> GetSelectedFilter()
    {
        if (!IsChecked)
            return null;

        return new Tuple<string, object>(Filter.Code, IsChecked);
    }

    public override Tuple<string, string> GetSelectedFilterText()
    {
        // The promo-only filter gets a fixed label. Every other filter gets the prefix plus its
        // name, and both tuple items carry the same text.
        var text = Filter.Code == PROMO_ONLY_CODE ? PROMO_ONLY_TEXT : TEXT_PREFIX + Filter.Name;
        return Tuple.Create(text, text);
    }

    public override void SetSelectedFilter(Tuple<string, object> selectedValues)
    {
        // Values that are not a bool are ignored.
        if (selectedValues?.Item2 is bool isChecked)
            IsChecked = isChecked;
    }

    public override void ResetFilter(bool raiseFilterChanged = false)
    {
        // Writes the field, so it stays silent unless raiseFilterChanged is set.
        _isChecked = false;
        if (raiseFilterChanged)
            _repository.OnFilterChanged(this);
    }

    public override BaseFilterItemViewModel Copy()
    {
        var copy = new CheckFilterItemViewModel(_repository, Filter);
        // Sets the field, so making a copy does not notify the repository.
        copy._isChecked = IsChecked;
        return copy;
    }
}
