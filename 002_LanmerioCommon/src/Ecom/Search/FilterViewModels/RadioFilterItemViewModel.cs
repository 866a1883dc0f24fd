/*
 * Holds the one option chosen in a single-choice search filter. Only the SelectedItem setter
 * notifies the repository on its own, and it does so only on a real change. ResetFilter notifies
 * only when asked, while Copy and SetFilter write the field and stay silent. GetSelectedFilter
 * sends the item's code as a plain string. SetFilter drops a choice that new filter data no longer
 * offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Ecom.Search.Models;

namespace Lanmerio.Common.Ecom.Search.FilterViewModels;

/// <summary>
/// Single-choice search filter: SelectedItem is null or one item of Filter.Items; the choice is
/// made on its own screen, opened by OpenRadioCommand.
/// </summary>
public class RadioFilterItemViewModel : BaseFilterItemViewModel
{
    private SearchFilterMultiItem _selectedItem;

    public RadioFilterItemViewModel(SearchProductsRepository repository, SearchFilter filter) : base(repository, filter)
    {
    }

    public UICommand OpenRadioCommand { get; } = new();

    public string Title => Filter.Name;

    public SearchFilterMultiItem SelectedItem
    {
        get => _selectedItem;
        set
        {
            // Static Equals handles null on either side, so clearing to null and choosing from
            // null both work.
            if (Equals(_selectedItem, value))
                return;

            _selectedItem = value;
            _repository.OnFilterChanged(this);
        }
    }

    public override Tuple<string, object> GetSelectedFilter()
    {
        if (SelectedItem == null)
            return null;

        return new Tuple<string, object>(Filter.Code, SelectedItem.Code);
    }

    public override Tuple<string, string> GetSelectedFilterText()
    {
        // With nothing chosen, the first text is the name followed by ": " and the second is
        // empty.
        return Tuple.Create(Filter.Name + ": " + SelectedItem?.Name, SelectedItem?.Name ?? "");
    }

    /// <summary>
    /// Takes the code alone or, as restored from a saved search, a one-element array of it.
    /// </summary>
    public override void SetSelectedFilter(Tuple<string, object> selectedValues)
    {
        // Any other value shape gives null.
        var code = selectedValues?.Item2 switch
        {
            string value => value,
            string[] values => values.FirstOrDefault(),
            _ => null
        };

        // A null code changes nothing. A code missing from Items clears the choice, because
        // FirstOrDefault returns null.
        if (code != null)
            SelectedItem = Filter.Items?.FirstOrDefault(item => item.Code == code);
    }

    public override void ResetFilter(bool raiseFilterChanged = false)
    {
        _selectedItem = null;
        if (raiseFilterChanged)
            _repository.OnFilterChanged(this);
    }

    public override BaseFilterItemViewModel Copy()
    {
        var copy = new RadioFilterItemViewModel(_repository, Filter);
        // Sets the field directly, so copying does not notify.
        copy._selectedItem = SelectedItem;
        return copy;
    }

    public override void SetFilter(SearchFilter filter)
    {
        base.SetFilter(filter);

        // The choice is kept when some item still has its code. An empty or null Items list clears
        // it.
        if (_selectedItem != null && (filter.Items ?? new List<SearchFilterMultiItem>()).All(i => i.Code != _selectedItem.Code))
            _selectedItem = null;
    }
}
