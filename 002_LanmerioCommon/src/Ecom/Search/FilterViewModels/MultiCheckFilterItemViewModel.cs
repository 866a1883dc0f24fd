/*
 * Keeps the options chosen in a multi-option search filter and reports them to the repository.
 * SetSelectedCodes rebuilds the selection from Filter.Items and then notifies. ResetFilter
 * notifies only when asked, and Copy and SetFilter replace the list without notifying.
 * GetSelectedFilter sends the chosen codes as a string array, the same shape SetSelectedFilter
 * accepts back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Ecom.Search.Models;

namespace Lanmerio.Common.Ecom.Search.FilterViewModels;

/// <summary>
/// Search filter with any number of ticked options, chosen on its own screen opened by
/// OpenMulticheckCommand; SelectedItems keeps Filter.Items order.
/// </summary>
public class MultiCheckFilterItemViewModel : BaseFilterItemViewModel
{
    public MultiCheckFilterItemViewModel(SearchProductsRepository repository, SearchFilter filter) : base(repository, filter)
    {
    }

    public UICommand OpenMulticheckCommand { get; } = new();

    public string Title => Filter.Name;

    public List<SearchFilterMultiItem> SelectedItems { get; private set; } = new();

    public override Tuple<string, object> GetSelectedFilter()
    {
        if (!SelectedItems.Any())
            return null;

        // Sends the codes in selection order, for example ["red", "blue"].
        return new Tuple<string, object>(Filter.Code, SelectedItems.Select(i => i.Code).ToArray());
    }

    /// <summary>
    /// One or two options are listed by name, three or more are counted.
    /// </summary>
    public override Tuple<string, string> GetSelectedFilterText()
    {
        if (SelectedItems.Count < 3)
        {
            var values = string.Join(", ", SelectedItems.Select(x => x.Name));
            // Two options named Red and Blue give "Colour: Red, Blue" and "Red, Blue". With none
            // chosen, the first item is the name followed by an empty list.
            return Tuple.Create($"{Filter.Name}: {values}", values);
        }

        // Four options give "Colour: (4)" and "(4)".
        return Tuple.Create($"{Filter.Name}: ({SelectedItems.Count})", $"({SelectedItems.Count})");
    }

    public override void SetSelectedFilter(Tuple<string, object> selectedValues)
    {
        // Any other value shape is ignored and leaves the selection as it is.
        if (selectedValues is { Item2: string[] selectedCodes })
            SetSelectedCodes(selectedCodes);
    }

    public void SetSelectedCodes(IEnumerable<string> selectedCodes)
    {
        var codes = selectedCodes.ToList();
        // Unknown codes are skipped, and a code passed twice still selects its option once. A null
        // Items list empties the selection.
        SelectedItems = (Filter.Items ?? new List<SearchFilterMultiItem>()).Where(i => codes.Contains(i.Code)).ToList();
        // Notifies even when the resulting selection is unchanged.
        _repository.OnFilterChanged(this);
    }

    public override void ResetFilter(bool raiseFilterChanged = false)
    {
        SelectedItems = new List<SearchFilterMultiItem>();
        if (raiseFilterChanged)
            _repository.OnFilterChanged(this);
    }

    public override BaseFilterItemViewModel Copy()
    {
        var copy = new MultiCheckFilterItemViewModel(_repository, Filter);
        // The copy gets its own list, which holds the same option objects.
        copy.SelectedItems = SelectedItems.ToList();
        return copy;
    }

    public override void SetFilter(SearchFilter filter)
    {
        base.SetFilter(filter);

        // Keeps only the selections whose code is still offered, comparing by code rather than by
        // object. A null Items list clears them all, and nothing is notified.
        SelectedItems = SelectedItems.Where(s => (filter.Items ?? new List<SearchFilterMultiItem>()).Any(i => i.Code == s.Code)).ToList();
    }
}
