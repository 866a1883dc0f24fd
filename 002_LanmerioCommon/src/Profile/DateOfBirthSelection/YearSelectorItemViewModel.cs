/*
 * Year item with no enable flag. It shows the plain number and passes any tap on an unselected
 * year to the handler.
 */
using Lanmerio.Common.Profile.Enums;
using System;

namespace Lanmerio.Common.Profile.DateOfBirthSelection;

public class YearSelectorItemViewModel : BaseDateSelectorItemViewModel
{
    public YearSelectorItemViewModel(
        int year,
        bool isSelected,
        Action<DateSelectorItemDatePart, int> itemSelectedHandler)
        : base(DateSelectorItemDatePart.Year, year, isSelected, itemSelectedHandler)
    {
    }
}
