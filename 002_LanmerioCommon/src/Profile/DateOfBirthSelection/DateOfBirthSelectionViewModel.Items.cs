using System;
using System.Linq;

namespace Lanmerio.Common.Profile.DateOfBirthSelection;

/// <summary>
/// Builds the year, month and day lists and keeps their enabled state within the allowed range
/// (from the minimum date to the adult limit).
/// </summary>
public partial class DateOfBirthSelectionViewModel
{
    /// <summary>
    /// Newest year first, from the adult limit's year down to the minimum year.
    /// </summary>
    private void InitYears()
    {
        YearsCollection = Enumerable
            .Range(_minPossibleDate.Year, _maxPossibleDate.Year - _minPossibleDate.Year + 1)
            .Reverse()
            .Select(year => new YearSelectorItemViewModel(year, year == _currentYear, OnDateSelectorItemChanged))
            .ToList();
    }

    private void InitMonths()
    {
        MonthsCollection = Enumerable
            .Range(1, MonthsInYear)
            .Select(month => new MonthSelectorItemViewModel(month, month == _currentMonth, OnDateSelectorItemChanged))
            .ToList();

        RefreshEnabledMonths();
    }

    private void InitDays()
    {
        AllDaysCollection = Enumerable
            .Range(1, DaysInMonth)
            .Select(day => new DaySelectorItemViewModel(day, day == _currentDay, OnDateSelectorItemChanged))
            .ToList();

        RefreshEnabledDays();
    }

    private void OnYearChanged(int selectedYear)
    {
        _currentYear = selectedYear;

        UpdateDatePartSelectionProperty(YearsCollection, _currentYear);

        RefreshEnabledMonths();
        RefreshEnabledDays();
    }

    /// <summary>
    /// In the limit's year the months after the limit are disabled; a chosen month that becomes
    /// disabled is unselected.
    /// </summary>
    private void RefreshEnabledMonths()
    {
        foreach (var month in MonthsCollection)
        {
            month.IsEnabled = _currentYear < 0 || new DateTime(_currentYear, month.DatePartValue, 1) <= _maxPossibleDate;

            if (!month.IsEnabled && month.DatePartValue == _currentMonth)
            {
                month.IsSelected = false;
                _currentMonth = -1;
            }
        }
    }

    /// <summary>
    /// Days past the month's length (February counts 29 until the year is known) or after the
    /// limit are disabled; a chosen day that becomes disabled is unselected.
    /// </summary>
    private void RefreshEnabledDays()
    {
        var daysInMonth = _currentMonth < 0
            ? DaysInMonth
            : DateTime.DaysInMonth(_currentYear < 0 ? 2000 : _currentYear, _currentMonth);

        foreach (var day in AllDaysCollection)
        {
            day.IsEnabled = day.DatePartValue <= daysInMonth &&
                            (_currentYear < 0 || _currentMonth < 0 ||
                             new DateTime(_currentYear, _currentMonth, day.DatePartValue) <= _maxPossibleDate);

            if (!day.IsEnabled && day.DatePartValue == _currentDay)
            {
                day.IsSelected = false;
                _currentDay = -1;
            }
        }
    }
}
