/*
 * Holds the state of a numeric range filter: the selected lower and upper bounds, their text forms
 * for input fields, and two flags recording whether each bound has moved inside the filter's own
 * limits. Typed text is applied back through ApplyMinTextValue and ApplyMaxTextValue, which parse,
 * clamp and raise a filter change. The flags decide whether GetSelectedFilter returns a pair at
 * all and how GetSelectedFilterText phrases the label. Restore, copy, reset, filter refresh and
 * usage snapshots each rebuild bounds and flags.
 */
namespace Lanmerio.Common.Ecom.Products.ViewModels.Filters;

using Lanmerio.Common.Extensions;
using Newtonsoft.Json.Linq;
using ProducModels.Filters;
using System;
using System.Collections.Generic;
using System.Linq;

public class ProductRangeFilterItemViewModel : BaseProductFilterItemViewModel
{
    /// <summary>
    /// True only when SelectedMin is above Min; set by the SelectedMin setter, cleared by
    /// ResetFilter, or copied from a usage.
    /// </summary>
    private bool _isMinChanged;
    private bool _isMaxChanged;

    private int _selectedMin;
    private int _selectedMax;

    private string _selectedMinText;
    private string _selectedMaxText;

    public ProductRangeFilterItemViewModel(IProductFilterObserver observer, ProductFilter filter) : base(observer,
        filter)
    {
        _selectedMin = Min;
        _selectedMax = Max;
        SelectedMinText = Min.ToString();
        SelectedMaxText = Max.ToString();
    }

    public string Title => Filter.Name;

    /// <summary>
    /// Missing limits default to 0 and 100, e.g. a filter with no Max gets the range 0..100.
    /// </summary>
    public int Min => Filter.Min.GetValueOrDefault();
    public int Max => Filter.Max.GetValueOrDefault(100);

    public int SelectedMin
    {
        get => _selectedMin;
        set
        {
            if (_selectedMin == value)
            {
                return;
            }

            _selectedMin = value;
            RaisePropertyChanged(nameof(SelectedMin));
            // Recomputed from the new value, so moving the bound back to Min clears the flag.
            _isMinChanged = Min < SelectedMin;
            SelectedMinText = $"{SelectedMin}{Suffix}";
        }
    }

    public int SelectedMax
    {
        get => _selectedMax;
        set
        {
            if (_selectedMax == value)
            {
                return;
            }

            _selectedMax = value;
            RaisePropertyChanged(nameof(SelectedMax));
            _isMaxChanged = SelectedMax < Max;
            SelectedMaxText = $"{SelectedMax}{Suffix}";
        }
    }

    private const string Suffix = "";

    public string SelectedMinText
    {
        get => _selectedMinText;
        set
        {
            if (string.Equals(_selectedMinText, value))
            {
                return;
            }

            _selectedMinText = value;
            RaisePropertyChanged(nameof(SelectedMinText));
        }
    }

    public string SelectedMaxText
    {
        get => _selectedMaxText;
        set
        {
            if (string.Equals(_selectedMaxText, value))
            {
                return;
            }

            _selectedMaxText = value;
            RaisePropertyChanged(nameof(SelectedMaxText));
        }
    }

    public override Tuple<string, object> GetSelectedFilter()
    {
        if (!_isMinChanged && !_isMaxChanged)
        {
            return null;
        }

        // The key falls back from Url to Code; the value is an int array of both bounds, even when
        // only one bound moved.
        return new Tuple<string, object>(Filter.Url ?? Filter.Code, new[] { SelectedMin, SelectedMax });
    }

    public override Tuple<string, string> GetSelectedFilterText()
    {
        // Bounds are clamped into the limits first. Both moved gives "a - b", only max moved uses
        // the to-text, otherwise the from-text. Example: Min 0, Max 5000 and SelectedMax moved to
        // 3000 takes the to-text branch with 3000.
        string GetHighlighted(string prefix, string fromText, string toText, string suffix)
        {
            var min = Math.Max(SelectedMin, Min);
            var max = Math.Min(SelectedMax, Max);
            return _isMaxChanged
                ? _isMinChanged
                    ? $"{prefix}{min.ToString().InsertMultiple(3, " ")} - {max.ToString().InsertMultiple(3, " ")}{suffix}"
                    : $"{prefix}{toText}{max.ToString().InsertMultiple(3, " ")}{suffix}"
                : $"{prefix}{fromText}{min.ToString().InsertMultiple(3, " ")}{suffix}";
        }

        // The price filter gets no name prefix and a currency suffix; any other filter is prefixed
        // with its name. Both tuple items carry the same string.
        var rangeString = Filter.Code == "price"
            ? GetHighlighted("", "От ", "До ", " ₽")
            : GetHighlighted($"{Filter.Name} ", "от ", "до ", "");

        return Tuple.Create(rangeString, rangeString);
    }

    public override void SetSelectedFilter(Tuple<string, object> selectedValues)
    {
        if (selectedValues == null)
        {
            return;
        }

        // Only a two-element int array is accepted; anything else leaves the state unchanged. The
        // setters write unclamped text, which is then overwritten with values clamped into the
        // limits.
        if (selectedValues.Item2 is int[] { Length: 2 } values)
        {
            SelectedMin = values[0];
            SelectedMax = values[1];

            SelectedMinText = $"{Math.Max(Min, SelectedMin)}{Suffix}";
            SelectedMaxText = $"{Math.Min(Max, SelectedMax)}{Suffix}";
        }
    }

    public override void Restore(KeyValuePair<string, object> selectedFilter)
    {
        // Restored values arrive as a JSON array; its first and last elements are read as strings,
        // and both must parse as int or nothing is restored.
        var from = (selectedFilter.Value as JArray)?.FirstOrDefault()?.ToObject<string>();
        var to = (selectedFilter.Value as JArray)?.LastOrDefault()?.ToObject<string>();

        if (int.TryParse(from, out var min) && int.TryParse(to, out var max))
        {
            SetSelectedFilter(Tuple.Create(selectedFilter.Key, (object)new[] { min, max }));
            RaiseFilterChanged();
        }
    }


    public override void ResetFilter(bool raiseFilterChanged = false)
    {
        SelectedMin = Min;
        SelectedMax = Max;
        // Flags are cleared explicitly because the setters return early when the bound is already
        // equal and then never recompute them.
        _isMinChanged = false;
        _isMaxChanged = false;
        SelectedMinText = $"{SelectedMin}{Suffix}";
        SelectedMaxText = $"{SelectedMax}{Suffix}";
        if (raiseFilterChanged)
        {
            RaiseFilterChanged();
        }
    }

    public override BaseProductFilterItemViewModel Copy()
    {
        var copiedViewModel = new ProductRangeFilterItemViewModel(_observer, Filter);

        // GetSelectedFilter returns null when neither bound moved, and SetSelectedFilter ignores
        // null, so such a copy keeps the full range.
        copiedViewModel.SetSelectedFilter(GetSelectedFilter());

        return copiedViewModel;
    }

    public void ApplyMinTextValue(bool clampValues = true, bool raiseFilterChanged = true)
    {
        var changed = false;
        // Blank text resets to Min; text longer than nine characters snaps the lower bound to
        // SelectedMax; otherwise a parsed value that differs is clamped to Min..min(SelectedMax,
        // Max). Example: Min 0, Max 100, SelectedMax 60 and typed 80 give 60.
        if (string.IsNullOrWhiteSpace(SelectedMinText))
        {
            SelectedMin = Min;
            SelectedMinText = $"{SelectedMin}{Suffix}";
            changed = true;
        }
        else if (SelectedMinText.Length > 9)
        {
            SelectedMin = SelectedMax;
            SelectedMinText = $"{SelectedMin}{Suffix}";
            changed = true;
        }
        else if (int.TryParse(SelectedMinText, out var value) && value != SelectedMin)
        {
            SelectedMin = clampValues ? value.Clamp(Min, Math.Min(SelectedMax, Max)) : value;
            SelectedMinText = $"{SelectedMin}{Suffix}";
            changed = true;
        }

        // Unparseable text or an unchanged value leaves changed false, so no change is raised and
        // the text stays as typed.
        if (raiseFilterChanged && changed)
        {
            RaiseFilterChanged();
        }
    }

    public void ApplyMaxTextValue(bool clampValues = true, bool raiseFilterChanged = true)
    {
        var changed = false;
        // Mirror of the min path with swapped fallbacks: blank text collapses the upper bound to
        // SelectedMin, overlong text resets it to Max, and parsed values are clamped to
        // max(SelectedMin, Min)..Max.
        if (string.IsNullOrWhiteSpace(SelectedMaxText))
        {
            SelectedMax = SelectedMin;
            SelectedMaxText = $"{SelectedMax}{Suffix}";
            changed = true;
        }
        else if (SelectedMaxText.Length > 9)
        {
            SelectedMax = Max;
            SelectedMaxText = $"{SelectedMax}{Suffix}";
            changed = true;
        }
        else if (int.TryParse(SelectedMaxText, out var value) && value != SelectedMax)
        {
            SelectedMax = clampValues ? value.Clamp(Math.Max(SelectedMin, Min), Max) : value;
            SelectedMaxText = $"{SelectedMax}{Suffix}";
            changed = true;
        }

        if (raiseFilterChanged && changed)
        {
            RaiseFilterChanged();
        }
    }

    public override void SetFilter(ProductFilter filter)
    {
        base.SetFilter(filter);

        // After the base takes the new filter, bounds the user has not moved follow the new limits
        // while moved ones are kept.
        if (!_isMinChanged)
        {
            SelectedMin = Min;
            _isMinChanged = false;
            SelectedMinText = $"{Min}{Suffix}";
        }

        if (!_isMaxChanged)
        {
            SelectedMax = Max;
            _isMaxChanged = false;
            SelectedMaxText = $"{Max}{Suffix}";
        }
    }

    public override Usage GetUsage()
    {
        // Captures bounds and flags so SetUsage can restore exactly this state later.
        return new RangeUsage(Filter.Code) { IsMinChanged = _isMinChanged, IsMaxChanged = _isMaxChanged, SelectedMin = SelectedMin, SelectedMax = SelectedMax};
    }

    public override void SetUsage(Usage usage)
    {
        base.SetUsage(usage);
        // Applied only to a RangeUsage with this filter's code. Flags are assigned after the
        // values because the setters recompute them.
        if (usage is RangeUsage rangeUsage && rangeUsage.FilterCode == Filter.Code)
        {
            SelectedMin = rangeUsage.SelectedMin;
            SelectedMax = rangeUsage.SelectedMax;
            _isMaxChanged = rangeUsage.IsMaxChanged;
            _isMinChanged = rangeUsage.IsMinChanged;
            RaiseFilterChanged();
        }
    }

    sealed class RangeUsage : Usage
    {
        public RangeUsage(string filterCode) : base(filterCode)
        {
        }

        public bool IsMinChanged { get; set; }
        public bool IsMaxChanged { get; set; }
        public int SelectedMin { get; set; }
        public int SelectedMax { get; set; }
    }
}
