/*
 * Holds the shared state of a product search: the query, the visual state, the result list, the
 * filter view models and the sort options. A search result comes in through SetSearchResult, which
 * either refreshes the existing filter view models in place or rebuilds them while keeping their
 * selections. RestoreSearchFilters reapplies saved selections. Both take an optional target
 * collection, so they can work on the live filters or on the copy from GetSearchFiltersCopy.
 */
using Lanmerio.Common.Base;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using PropertyChanged;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Search.FilterViewModels;
using Lanmerio.Common.Ecom.Search.Models;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Ecom.Search.Infrastructure;

[AddINotifyPropertyChangedInterface]
public class SearchProductsRepository : INotifyPropertyChanged
{
    /// <summary>
    /// Builds the fixed list of five sort options, and ResetSearchSort relies on its "default"
    /// value.
    /// </summary>
    public SearchProductsRepository()
    {
        var sortItems = new ObservableRangeCollection<SortItemViewModel>();
        sortItems.Add(new SortItemViewModel("По популярности", "default", true));
        sortItems.Add(new SortItemViewModel("Сначала дешевле", "priceasc"));
        sortItems.Add(new SortItemViewModel("Сначала дороже", "pricedesc"));
        sortItems.Add(new SortItemViewModel("По размеру скидки", "discountPercent"));
        sortItems.Add(new SortItemViewModel("По размеру кэшбэка", "cashbackValue"));

        CurrentSearchSorts = sortItems;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public string CurrentSearchQuery { get; private set; } = string.Empty;

    public SearchVisualState CurrentSearchState { get; private set; }

    public SearchResult SearchResult { get; private set; } = new();

    public event EventHandler<BaseFilterItemViewModel>? FilterChanged;

    public ObservableRangeCollection<Product> CurrentSearchResults { get; private set; } = new();

    public ObservableRangeCollection<BaseFilterItemViewModel> CurrentSearchFilters { get; private set; } = new();

    /// <summary>
    /// Working copy of the filters. GetSearchFiltersCopy refills it, and ClearSearchFilters empties
    /// it together with the live filters.
    /// </summary>
    public ObservableRangeCollection<BaseFilterItemViewModel> CurrentSearchFiltersCopy { get; private set; } = new();

    public ObservableRangeCollection<SortItemViewModel> CurrentSearchSorts { get; private set; }

    public void SetSearchResults(List<Product> products)
    {
        CurrentSearchResults.ReplaceRange(products);
    }

    public void ClearSearchResults()
    {
        CurrentSearchResults.Clear();
        SearchResult = new SearchResult();
    }

    public void SetSearchResult(SearchResult result, ObservableRangeCollection<BaseFilterItemViewModel>? targetFilters = null)
    {
        targetFilters ??= CurrentSearchFilters;
        var filters = result.Filters;
        SearchResult = result;

        // The in-place path is taken only when the counts match and every current code appears in
        // the result. Current {brand, price} against incoming {price, brand} updates both objects,
        // while incoming {price, brand, color} forces a rebuild.
        var existFilters = filters.Count == targetFilters.Count && targetFilters.All(tf => filters.Any(f => f.Code == tf.Code));
        if (existFilters)
        {
            filters.ForEach(f =>
            {
                var tf = targetFilters.FirstOrDefault(tf => tf.Code == f.Code);
                if (tf is null) return;
                tf.SetFilter(f);
            });

            // One event is raised for the whole refresh, with the first filter as the argument,
            // and an empty collection raises nothing.
            if (targetFilters.Count > 0) OnFilterChanged(targetFilters.First());

            return;
        }

        // On the rebuild path each filter type maps to its own view model, and any type outside
        // the four listed maps to null.
        var itemFilters = filters
            .SelectNotNull<SearchFilter, BaseFilterItemViewModel>(f => f.Type switch
            {
                SearchFilterType.Range => new RangeFilterItemViewModel(this, f),
                SearchFilterType.Radio => new RadioFilterItemViewModel(this, f),
                SearchFilterType.Check => new CheckFilterItemViewModel(this, f),
                SearchFilterType.MultiCheck => new MultiCheckFilterItemViewModel(this, f),
                _ => null
            })
            .Select(newFilter =>
            {
                // A filter with the same code in the old collection passes its selection to the
                // new instance, so a rebuild keeps what the user chose.
                var selectedValues = targetFilters.FirstOrDefault(f => f.Code == newFilter.Code)?.GetSelectedFilter();
                if (selectedValues is not null) newFilter.SetSelectedFilter(selectedValues);
                return newFilter;
            })
            .OrderBy(f => f.Filter.Type)
            .ThenBy(f => f.Filter.Sort);

        targetFilters.ReplaceRange(itemFilters);
    }


    /// <summary>
    /// Applies saved selections keyed by filter code, whose values arrive as JSON tokens. Keys with
    /// no matching filter are skipped, and each type converts its value into the shape its
    /// SetSelectedFilter receives.
    /// </summary>
    public void RestoreSearchFilters(Dictionary<string, object> selectedFilters, ObservableRangeCollection<BaseFilterItemViewModel>? targetFilters = null)
    {
        targetFilters ??= CurrentSearchFilters;
        foreach (var selectedFilter in selectedFilters)
        {
            var filter = targetFilters.FirstOrDefault(f => f.Code == selectedFilter.Key);
            if (filter is not null)
            {
                switch (filter.Filter.Type)
                {
                    case SearchFilterType.Check:
                        filter.SetSelectedFilter(Tuple.Create(selectedFilter.Key, selectedFilter.Value));
                        break;

                    case SearchFilterType.Range:
                        // The first and last array elements are used as bounds, so ["100", "500"]
                        // becomes {100, 500}. A missing array or a bound that is not an integer
                        // leaves this filter untouched.
                        var minValue = (selectedFilter.Value as JArray)?.FirstOrDefault()?.ToObject<string>();
                        var maxValue = (selectedFilter.Value as JArray)?.LastOrDefault()?.ToObject<string>();
                        if (!int.TryParse(minValue, out var min)
                            || !int.TryParse(maxValue, out var max))
                            continue;

                        filter.SetSelectedFilter(Tuple.Create(selectedFilter.Key, (object)new[] { min, max }));
                        break;

                    case SearchFilterType.MultiCheck:
                        var value = selectedFilter.Value;
                        // A single string is wrapped in a one-element array, and any other value
                        // that is not an array is ignored.
                        if (value is not JArray multiCheckArray)
                        {
                            if (value is string strValue)
                            {
                                filter.SetSelectedFilter(Tuple.Create(selectedFilter.Key, (object)new[] { strValue }));
                            }
                            break;
                        }

                        var multiCheck = multiCheckArray.ToObject<string[]>();
                        filter.SetSelectedFilter(Tuple.Create(selectedFilter.Key, (object?)multiCheck));
                        break;

                    case SearchFilterType.Radio:
                        // A value that is not an array yields null here, and null is still passed
                        // to the filter.
                        var radio = (selectedFilter.Value as JArray)?.ToObject<string[]>();
                        filter.SetSelectedFilter(Tuple.Create(selectedFilter.Key, (object?)radio));
                        break;
                }
            }
        }
    }

    public void ClearSearchFilters()
    {
        CurrentSearchFilters.Clear();
        CurrentSearchFiltersCopy.Clear();
    }

    public void ResetSearchSort()
    {
        // Selects the "default" option and deselects every other one.
        CurrentSearchSorts.ForEach(s => s.IsSelected = s.Value == "default");
    }

    public ObservableRangeCollection<BaseFilterItemViewModel> GetSearchFiltersCopy()
    {
        // Each call replaces the copy's contents with fresh Copy() results of the live filters and
        // returns the same collection instance.
        CurrentSearchFiltersCopy.ReplaceRange(CurrentSearchFilters.Select(f => f.Copy()));
        return CurrentSearchFiltersCopy;
    }

    public void SetSearchQuery(string query)
    {
        CurrentSearchQuery = query;
    }

    public void SetSearchState(SearchVisualState state)
    {
        CurrentSearchState = state;
    }

    public void OnFilterChanged(BaseFilterItemViewModel filter)
    {
        // Subscribers receive the repository as the sender and the changed filter as the argument.
        FilterChanged?.Invoke(this, filter);
    }
}
