/*
 * Describes one chip among the selected filters; a null filter stands for the chip that deletes
 * all filters.
 */
using System;
using Lanmerio.Common.Ecom.Search.FilterViewModels;

namespace Lanmerio.Common.Ecom.Search
{
    public class SelectedFilterItemViewModel
    {
        public BaseFilterItemViewModel Filter { get; }

        public SelectedFilterItemViewModel(BaseFilterItemViewModel filter)
        {
            Filter = filter;
            // Item1 feeds Text and Item2 feeds HightlightedText; a null filter uses the same fixed
            // text for both.
            FilterText = Filter?.GetSelectedFilterText() ?? Tuple.Create("Удалить все", "Удалить все");
        }

        private Tuple<string, string> FilterText { get; set; }
        
        public string Text => FilterText.Item1;
        
        public string HightlightedText => FilterText.Item2;

        public bool IsDeleteAll => Filter == null;
    }
}
