/*
 * Wraps a filter item as a selected-filter label, taking its plain and highlighted text from
 * GetSelectedFilterText once at construction. A null filter makes it the delete-all entry with
 * fixed text for both parts.
 */
namespace Lanmerio.Common.Ecom.Products.ViewModels.Filters;

using Base;
using System;

public sealed class SelectedFilterItemViewModel : ElementViewModel
{
    private Tuple<string, string> _filterText;
    public BaseProductFilterItemViewModel Filter { get; }

    public SelectedFilterItemViewModel(BaseProductFilterItemViewModel filter)
    {
        Filter = filter;
        FilterText = Filter?.GetSelectedFilterText() ?? Tuple.Create("Удалить все", "Удалить все");
    }

    private Tuple<string, string> FilterText
    {
        get => _filterText;
        set
        {
            if (Equals(_filterText, value))
            {
                return;
            }

            // Text and HightlightedText are read from this tuple, so they are raised along with
            // it.
            _filterText = value;
            RaisePropertyChanged(nameof(Text));
            RaisePropertyChanged(nameof(HightlightedText));
            RaisePropertyChanged(nameof(FilterText));
        }
    }

    public string Text => FilterText.Item1;
    public string HightlightedText => FilterText.Item2;
    public bool IsDeleteAll => Filter == null;
}
