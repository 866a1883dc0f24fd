/*
 * Holds the chosen bounds and text fields of a numeric range filter. The limits come from the
 * filter, defaulting to 0 and 100. The two changed flags decide whether the range is sent at all.
 * The SelectedMin and SelectedMax setters do not notify the repository. The text is committed by
 * ApplyMinTextValue and ApplyMaxTextValue, which clamp the value and then notify. SetFilter moves
 * bounds the user hasn't touched to new limits, and Copy restores the state through the
 * selected-filter tuple.
 */
using System;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Ecom.Search.Models;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Ecom.Search.FilterViewModels;

/// <summary>
/// Numeric range search filter, such as price. A bound counts as selected only after it has moved
/// inside the filter's limits.
/// </summary>
public class RangeFilterItemViewModel : BaseFilterItemViewModel
{
    /// <summary>
    /// Each flag is true while its bound lies strictly inside the limits. With limits 0 to 5000, a
    /// lower bound of 0 leaves the flag false and 1200 sets it.
    /// </summary>
    private bool _isMinChanged;
    private bool _isMaxChanged;
    private int _selectedMin;
    private int _selectedMax;

    public RangeFilterItemViewModel(SearchProductsRepository repository, SearchFilter filter) : base(repository, filter)
    {
        // Both bounds start at the limits, so nothing is selected at first.
        _selectedMin = Min;
        _selectedMax = Max;
        SelectedMinText = Min.ToString();
        SelectedMaxText = Max.ToString();
    }

    public string Title => Filter.Name;

    public int Min => Filter.Min.GetValueOrDefault();
    /// <summary>
    /// A missing Max is taken as 100 and a missing Min as 0.
    /// </summary>
    public int Max => Filter.Max.GetValueOrDefault(100);

    public int SelectedMin
    {
        get => _selectedMin;
        set
        {
            if (_selectedMin == value)
                return;

            _selectedMin = value;
            // Recomputed on every change, so moving back to Min clears the flag. A value below Min
            // also leaves it false.
            _isMinChanged = Min < SelectedMin;
            SelectedMinText = SelectedMin.ToString();
        }
    }

    public int SelectedMax
    {
        get => _selectedMax;
        set
        {
            if (_selectedMax == value)
                return;

            _selectedMax = value;
            // Moving back to Max clears the flag. A value above Max also leaves it false.
            _isMaxChanged = SelectedMax < Max;
            SelectedMaxText = SelectedMax.ToString();
        }
    }

    public string SelectedMinText { get; set; }

    public string SelectedMaxText { get; set; }

    public override Tuple<string, object> GetSelectedFilter()
    {
        if (!_isMinChanged && !_isMaxChanged)
            return null;

        // Both bounds are sent even when only one moved. With limits 0 to 5000 and only the lower
        // bound at 1000, this sends [1000, 5000].
        return new Tuple<string, object>(Filter.Code, new[] { SelectedMin, SelectedMax });
    }

    public override Tuple<string, string> GetSelectedFilterText()
    {
        string GetHighlighted(string prefix, string fromText, string toText, string suffix)
        {
            // Values outside the limits are shown as the limits.
            var min = Math.Max(SelectedMin, Min);
            var max = Math.Min(SelectedMax, Max);
            // When both bounds moved, the text shows the range. When only the upper moved, it uses
            // the "to" text, and otherwise the "from" text. With neither moved it still reads
            // "from" with Min.
            return _isMaxChanged
                ? _isMinChanged
                    ? $"{prefix}{min.ToString().InsertMultiple(3, " ")} - {max.ToString().InsertMultiple(3, " ")}{suffix}"
                    : $"{prefix}{toText}{max.ToString().InsertMultiple(3, " ")}{suffix}"
                : $"{prefix}{fromText}{min.ToString().InsertMultiple(3, " ")}{suffix}";
        }

        // The price filter gets the capitalised words and the ₽ suffix. Other filters start with
        // their name.
        var rangeString = Filter.Code == "price"
            ? GetHighlighted("", "От ", "До ", " ₽")
            : GetHighlighted($"{Filter.Name} ", "от ", "до ", "");

        return Tuple.Create(rangeString, rangeString);
    }

    public override void SetSelectedFilter(Tuple<string, object> selectedValues)
    {
        // Only a two-element int array is taken. The setters recompute the flags, so restoring
        // [Min, Max] selects nothing.
        if (selectedValues?.Item2 is int[] { Length: 2 } values)
        {
            SelectedMin = values[0];
            SelectedMax = values[1];
            // The values are kept as given, but the text shows them limited to the range.
            SelectedMinText = Math.Max(Min, SelectedMin).ToString();
            SelectedMaxText = Math.Min(Max, SelectedMax).ToString();
        }
    }

    public override void ResetFilter(bool raiseFilterChanged = false)
    {
        // The setters return early when a value is unchanged and would then leave the flags alone,
        // so the flags are cleared explicitly below.
        SelectedMin = Min;
        SelectedMax = Max;
        _isMinChanged = false;
        _isMaxChanged = false;
        SelectedMinText = SelectedMin.ToString();
        SelectedMaxText = SelectedMax.ToString();
        if (raiseFilterChanged)
            _repository.OnFilterChanged(this);
    }

    public override BaseFilterItemViewModel Copy()
    {
        var copy = new RangeFilterItemViewModel(_repository, Filter);
        // When nothing is selected, the tuple is null and the copy keeps its starting limits. Text
        // that was typed but not applied is not copied.
        copy.SetSelectedFilter(GetSelectedFilter());
        return copy;
    }

    /// <summary>
    /// Commits the typed lower bound, kept between Min and the upper bound; empty text falls back
    /// to Min.
    /// </summary>
    public void ApplyMinTextValue()
    {
        // Text that doesn't parse returns without changes and stays in the field. With limits 0 to
        // 5000 and an upper bound of 3000, typing 4000 gives 3000.
        if (string.IsNullOrWhiteSpace(SelectedMinText))
            SelectedMin = Min;
        else if (int.TryParse(SelectedMinText, out var value))
            SelectedMin = value.Clamp(Min, Math.Min(SelectedMax, Max));
        else
            return;

        // Rewrites the text so it shows the clamped value.
        SelectedMinText = SelectedMin.ToString();
        _repository.OnFilterChanged(this);
    }

    /// <summary>
    /// Commits the typed upper bound, kept between the lower bound and Max; empty text falls back
    /// to Max.
    /// </summary>
    public void ApplyMaxTextValue()
    {
        // With a lower bound of 1000, typing 500 gives 1000. Text that doesn't parse changes
        // nothing.
        if (string.IsNullOrWhiteSpace(SelectedMaxText))
            SelectedMax = Max;
        else if (int.TryParse(SelectedMaxText, out var value))
            SelectedMax = value.Clamp(Math.Max(SelectedMin, Min), Max);
        else
            return;

        SelectedMaxText = SelectedMax.ToString();
        _repository.OnFilterChanged(this);
    }

    /// <summary>
    /// After new filter data arrives, bounds the user has not moved follow the new limits.
    /// </summary>
    public override void SetFilter(SearchFilter filter)
    {
        // The base call replaces Filter, so Min and Max read the new limits. A bound the user
        // moved keeps its value and flag, even outside the new limits. Limits changing from 0–5000
        // to 0–3000 move an untouched upper bound to 3000.
        base.SetFilter(filter);

        if (!_isMinChanged)
        {
            _selectedMin = Min;
            SelectedMinText = Min.ToString();
        }

        if (!_isMaxChanged)
        {
            _selectedMax = Max;
            SelectedMaxText = Max.ToString();
        }
    }
}
