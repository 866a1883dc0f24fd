/*
 * Keeps at most one chosen option of a single-choice product filter. It converts that option into
 * a query key with a code and into display text, and restores it from JSON or a string or from a
 * copy. Every real change of SelectedItem raises PropertyChanged and then FilterChanged. Restoring
 * and pruning after a filter swap therefore signal through the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Ecom.ProducModels.Filters;

namespace Lanmerio.Common.Ecom.Products.ViewModels.Filters
{
    public class ProductRadioFilterItemViewModel : BaseProductFilterItemViewModel
    {
        private string title;

        public ProductRadioFilterItemViewModel(IProductFilterObserver observer, ProductFilter filter)
            : base(observer, filter)
        {
            Title = Filter.Name;
        }

        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value)) return;

                title = value;
                RaisePropertyChanged();
            }
        }

        public string ClearText => "Очистить";

        private ProductFilterMultiItem _selectedItem;

        public ProductFilterMultiItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value)) return;

                _selectedItem = value;
                RaisePropertyChanged();

                RaiseFilterChanged();
            }
        }

        public override Tuple<string, object> GetSelectedFilter()
        {
            // No selection yields null. Otherwise the key is the filter's Url, or its Code when
            // Url is null, and the value is a single code string rather than an array.
            if (SelectedItem == null) return null;

            return new Tuple<string, object>(
                Filter.Url ?? Filter.Code,
                SelectedItem.Code
            );
        }

        public override Tuple<string, string> GetSelectedFilterText()
        {
            // With nothing selected this gives ("Size: ", ""); with "M" selected it gives ("Size:
            // M", "M").
            return Tuple.Create(Filter.Name + ": " + SelectedItem?.Name, (SelectedItem?.Name ?? ""));
        }

        public override void SetSelectedFilter(Tuple<string, object> selectedValues)
        {
            // Only a string code is accepted; a code with no matching item clears the selection,
            // while a null or non-string value leaves it as is.
            if (selectedValues is {Item2: string code})
            {
                SelectedItem = Filter.Items.FirstOrDefault(
                    item => item.Code == code);
            }
        }

        public override void Restore(KeyValuePair<string, object> selectedFilter)
        {
            // A JSON array contributes only its first element, e.g. ["m","l"] selects "m". An
            // empty array, null or a non-string value yields null, which SetSelectedFilter
            // ignores.
            var jArray = selectedFilter.Value as Newtonsoft.Json.Linq.JArray;
            var selectedValues = jArray != null
                ? jArray.ToObject<string[]>()?.FirstOrDefault()
                : selectedFilter.Value as string;
            SetSelectedFilter(Tuple.Create(selectedFilter.Key, (object) selectedValues));
        }

        public override void ResetFilter(bool raiseFilterChanged = false)
        {
            // Clearing a selection already raises FilterChanged through the setter; the flag
            // forces a raise even when nothing was selected.
            SelectedItem = null;
            if (raiseFilterChanged) RaiseFilterChanged();
        }

        public override BaseProductFilterItemViewModel Copy()
        {
            var result = new ProductRadioFilterItemViewModel(_observer, Filter);

            // Setting the copy's selection goes through its setter, so FilterChanged is raised on
            // the copy.
            result.SetSelectedFilter(GetSelectedFilter());

            return result;
        }

        public override void SetFilter(ProductFilter filter)
        {
            base.SetFilter(filter);

            // Clears the selection, and so raises FilterChanged, only when its code is gone from
            // the new items. A kept selection stays the old item object.
            if (SelectedItem != null &&
                filter.Items.All(i => i.Code != SelectedItem.Code))
            {
                SelectedItem = null;
            }
        }
    }
}
