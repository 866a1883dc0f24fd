/*
 * Keeps the chosen options of one multi-choice product filter as a list of ProductFilterMultiItem.
 * It converts that selection into a query key with a code array and into display text. It also
 * rebuilds the selection from saved JSON or a plain string, and from a copy. SetSelectedFilter,
 * SetSelectedCodes and ToggleOption mutate the same list instance and signal through
 * RaiseFilterChanged, not the SelectedItems setter. ResetFilter signals only when asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Ecom.ProducModels.Filters;

namespace Lanmerio.Common.Ecom.Products.ViewModels.Filters
{
    public class ProductMultiCheckFilterItemViewModel : BaseProductFilterItemViewModel
    {
        private string title;

        public ProductMultiCheckFilterItemViewModel(IProductFilterObserver observer, ProductFilter filter)
            : base(observer, filter)
        {
            Title = Filter.Name;
            SelectedItems = new List<ProductFilterMultiItem>();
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

        private List<ProductFilterMultiItem> selectedItems;

        public List<ProductFilterMultiItem> SelectedItems
        {
            get => selectedItems;
            set
            {
                if (Equals(selectedItems, value)) return;

                selectedItems = value;
                RaisePropertyChanged();
            }
        }

        public override Tuple<string, object> GetSelectedFilter()
        {
            // An empty selection yields null rather than a key paired with an empty array.
            if (!SelectedItems.Any()) return null;

            // The key is the filter's Url when it is set, otherwise its Code; the value is the
            // selected codes in list order.
            return new Tuple<string, object>(
                Filter.Url ?? Filter.Code,
                SelectedItems.Select(i => i.Code).ToArray()
            );
        }

        public override Tuple<string, string> GetSelectedFilterText()
        {
            // Up to two selections are listed by name, e.g. "Color: Red, Blue" with "Red, Blue".
            // Three or more collapse to a count such as "Color: (4)" with "(4)". With nothing
            // selected the result is "Color: " and an empty string.
            if (SelectedItems.Count < 3)
            {
                var values = string.Join(", ", SelectedItems.Select(x => x.Name));

                return Tuple.Create($"{Filter.Name}: {values}", (values ?? ""));
            }

            return Tuple.Create($"{Filter.Name}: ({SelectedItems.Count})", $"({SelectedItems.Count})");
        }

        public override void SetSelectedFilter(Tuple<string, object> selectedValues)
        {
            // Only a string array in Item2 is accepted; null, a lone string or any other value
            // leaves the selection untouched and raises nothing. Matching items are added in
            // Filter.Items order, and codes without a matching item are dropped.
            if (selectedValues is { Item2: string[] selectedCodes })
            {
                SelectedItems.Clear();

                SelectedItems.AddRange(
                    Filter.Items.Where(
                        item => selectedCodes.Any(
                            sel => sel == item.Code)));

                RaiseFilterChanged();
            }
        }

        /// <summary>
        /// Performs the same replacement as SetSelectedFilter, but from any sequence of codes, and
        /// it raises FilterChanged even when nothing matches.
        /// </summary>
        public void SetSelectedCodes(IEnumerable<string> selectedCodes)
        {
            SelectedItems.Clear();

            SelectedItems.AddRange(
                Filter.Items.Where(
                    i => selectedCodes.Contains(i.Code)));

            RaiseFilterChanged();
        }

        public override void Restore(KeyValuePair<string, object> selectedFilter)
        {
            // Saved state arrives either as a JSON array or as a single string, which is wrapped
            // in a one-element array; any other value is ignored.
            switch (selectedFilter.Value)
            {
                case Newtonsoft.Json.Linq.JArray value:
                    SetSelectedFilter(Tuple.Create(selectedFilter.Key, (object)value.ToObject<string[]>()));
                    break;
                case string value:
                    SetSelectedFilter(Tuple.Create(selectedFilter.Key, (object)new string[] { value }));
                    break;
            }
        }

        public void ToggleOption(ProductFilterMultiItem option)
        {
            // Membership uses the list's equality for ProductFilterMultiItem, so the option must
            // equal an entry already in the list under that comparison, not merely share its code.
            if (SelectedItems.Contains(option))
            {
                SelectedItems.Remove(option);
            }
            else
            {
                SelectedItems.Add(option);
            }

            RaiseFilterChanged();
        }

        /// <summary>
        /// Clears the list in place; FilterChanged is raised only when raiseFilterChanged is true.
        /// </summary>
        public override void ResetFilter(bool raiseFilterChanged = false)
        {
            SelectedItems.Clear();
            if (raiseFilterChanged) RaiseFilterChanged();
        }

        public override BaseProductFilterItemViewModel Copy()
        {
            // The copy shares the observer and filter and takes over the selection by
            // round-tripping it through GetSelectedFilter. An empty selection gives null, which
            // SetSelectedFilter ignores, so the copy then starts empty.
            var result = new ProductMultiCheckFilterItemViewModel(_observer, Filter);

            result.SetSelectedFilter(GetSelectedFilter());

            return result;
        }

        public override void SetFilter(ProductFilter filter)
        {
            base.SetFilter(filter);

            // Drops selected items whose code no longer appears in the new filter's items.
            // Surviving entries stay the old item objects, not those of the new filter, and no
            // FilterChanged is raised here.
            SelectedItems.RemoveAll(
                f => filter.Items.All(
                    i =>
                        i.Code != f.Code));
        }
    }
}
