/*
 * Runs a product filter screen. It receives a filter result, earlier usages and a category code
 * through Parameter, builds an item view model for each displayable filter, and keeps a chip list
 * of the current selections. Items report each change through OnFilterChanged. That call rebuilds
 * the chips and, once Start has finished and before the screen closes, asks IProductsManager for a
 * new filter result. The reply updates the items and the apply button. Multi-check and radio
 * filters open popups through DataBroker tokens, and the popup result is written back to the item.
 * Dispose completes the caller's task with a Result only after apply was pressed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels.Filters;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;

namespace Lanmerio.Common.Ecom.Products.ViewModels.Filters
{
    public sealed class ProductFiltersViewModel : ScreenViewModel<ProductFiltersViewModel.Parameter>, IProductFilterObserver, INotifyPropertyChanged
    {
        /// <summary>
        /// Used only by LoadFiltersAsync to fetch filters for the category with the current
        /// selections.
        /// </summary>
        private readonly IProductsManager _productsManager;

        /// <summary>
        /// Set only by ApplyFiltersCommand. Dispose reads it to choose between returning a Result
        /// and returning null.
        /// </summary>
        private bool _applyChanges;

        /// <summary>
        /// The last accepted filter result: the initial one from Start, then each successful reply
        /// that was not discarded. It is handed back in Result.
        /// </summary>
        private ProductFilterResult _result;

        /// <summary>
        /// Stays false while Start builds the initial items. Until then, OnFilterChanged only
        /// rebuilds the chips and never starts a request.
        /// </summary>
        private bool _startupCompleted;

        /// <summary>
        /// Set when CloseCommand fires, including through apply. After that, filter changes stop
        /// sending requests.
        /// </summary>
        private bool _dismissing;

        private bool _filtersChangedWhileWaiting;

        /// <summary>
        /// The chips for the selected filters. Whenever any chip exists, the last entry is the
        /// delete-all chip, which is built with a null filter.
        /// </summary>
        public ObservableRangeCollection<SelectedFilterItemViewModel> SelectedFilters { get; } = new ObservableRangeCollection<SelectedFilterItemViewModel>()
        {
            ShouldDeferEvents = false
        };

        /// <summary>
        /// The filter items, ordered by the numeric filter type and then by Sort.
        /// </summary>
        public ObservableRangeCollection<BaseProductFilterItemViewModel> Filters { get; } = new ObservableRangeCollection<BaseProductFilterItemViewModel>()
        {
            ShouldDeferEvents = false
        };

        public UICommand ApplyFiltersCommand { get; } = new UICommand();

        public UICommand CloseCommand { get; } = new UICommand();

        public UICommand<SelectedFilterItemViewModel> SelectedFilterSelectedCommand { get; } = new UICommand<SelectedFilterItemViewModel>();

        /// <summary>
        /// Items trigger this private command through IProductFilterObserver. The public command
        /// below passes the resulting broker token to the view.
        /// </summary>
        private readonly UICommand<ProductMultiCheckFilterItemViewModel> _openMultiCheckCommand = new UICommand<ProductMultiCheckFilterItemViewModel>();
        public UICommand<BrokerToken> OpenMultiCheckCommand { get; } = new UICommand<BrokerToken>();

        private readonly UICommand<ProductRadioFilterItemViewModel> _openRadioCheckCommand = new UICommand<ProductRadioFilterItemViewModel>();
        public UICommand<BrokerToken> OpenRadioCheckCommand { get; } = new UICommand<BrokerToken>();

        /// <summary>
        /// The constructor stores only the manager. Everything else is read later from Argument.
        /// </summary>
        public ProductFiltersViewModel(BrokerToken parameter, IProductsManager productsManager) : base(parameter)
        {
            _productsManager = productsManager;
        }

        public string Title => "Фильтр";

        
        public string ApplyText
        {
            get => _applyText;
            private set
            {
                // The setters here skip equal values, so no change notification is raised when
                // nothing changed.
                if (string.Equals(_applyText, value)) return;

                _applyText = value;
                RaisePropertyChanged();
            }
        }
        private string _applyText = "Применить";

        public bool ApplyAvailable
        {
            get => _applyAvailable;
            private set
            {
                if (_applyAvailable == value) return;

                _applyAvailable = value;
                RaisePropertyChanged();
            }
        }
        private bool _applyAvailable;

        public bool IsWaitingForResponse
        {
            get => _isWaitingForResponse;
            private set
            {
                if (_isWaitingForResponse == value) return;

                _isWaitingForResponse = value;
                RaisePropertyChanged();
            }
        }
        private bool _isWaitingForResponse;

        /// <summary>
        /// These explicit members give items the filter list and the private popup commands without
        /// exposing them publicly.
        /// </summary>
        IReadOnlyList<BaseProductFilterItemViewModel> IProductFilterObserver.Filters => this.Filters;

        UICommand<ProductMultiCheckFilterItemViewModel> IProductFilterObserver.OpenMultiCheckCommand => _openMultiCheckCommand;

        UICommand<ProductRadioFilterItemViewModel> IProductFilterObserver.OpenRadioCheckCommand => _openRadioCheckCommand;

        /// <summary>
        /// The order matters. The initial items must exist before RestoreFilters joins usages onto
        /// them by code. _startupCompleted is set last, so nothing raised during setup triggers a
        /// reload. All subscriptions end with CloseDisposable.
        /// </summary>
        public override async Task Start()
        {
            await base.Start();

            UpdateApplyButton(isSucces: true, () => Argument.FilterResult.ProductCount);

            ProcessReceivedFilters(Argument.FilterResult);
            RestoreFilters(Argument.Usages);

            _openMultiCheckCommand
                .PerformDebouncingTask(ivm => RequestOpenMultiCheckPopupAsync(ivm))
                .Subscribe()
                .AddTo(CloseDisposable);

            _openRadioCheckCommand
                .PerformDebouncingTask(ivm => RequestOpenRadionCheckPopupAsync(ivm))
                .Subscribe()
                .AddTo(CloseDisposable);

            SelectedFilterSelectedCommand
                .PerformDebouncingTask(f => RemoveFilterAsync(f))
                .Subscribe()
                .AddTo(CloseDisposable);

            // The flag is set before CloseCommand is triggered, so Dispose sees it. Because apply
            // goes through close, _dismissing then blocks any further reload.
            ApplyFiltersCommand
                .Do(_ =>
                {
                    _applyChanges = true;
                    CloseCommand.Trigger();
                })
                .Subscribe()
                .AddTo(CloseDisposable);

            CloseCommand
                .Do(_ =>
                {
                    _dismissing = true;
                })
                .Subscribe()
                .AddTo(CloseDisposable);

            _startupCompleted = true;
        }

        /// <summary>
        /// The parameter is pushed into DataBroker and its token goes to the view. The method then
        /// awaits the popup's result. A null result leaves the item unchanged; otherwise the
        /// returned item codes become its selection.
        /// </summary>
        private async Task RequestOpenMultiCheckPopupAsync(ProductMultiCheckFilterItemViewModel ivm)
        {
            var parameter = new ProductMultiCheckFilterViewModel.Parameter(ivm);
            OpenMultiCheckCommand.Trigger(DataBroker.Push(parameter));

            var selectedItems = await parameter.WaitForResultAsync();

            if (selectedItems is not null)
            {
                ivm.SetSelectedCodes(selectedItems.Select(i => i.Code));
            }
        }

        /// <summary>
        /// Only a successful popup result replaces the radio item's selected value. Any other
        /// result keeps the current value.
        /// </summary>
        private async Task RequestOpenRadionCheckPopupAsync(ProductRadioFilterItemViewModel ivm)
        {
            var parameter = new ProductRadioFilterViewModel.Parameter(ivm);
            OpenRadioCheckCommand.Trigger(DataBroker.Push(parameter));

            var result = await parameter.WaitForResultAsync();
            if (result.IsSuccess)
            {
                ivm.SelectedItem = result.Value;
            }
        }

        private Task RemoveFilterAsync(SelectedFilterItemViewModel ivm)
        {
            // Removing everything resets every item without a reload of its own and clears the list
            // directly. Removing one entry resets only its filter and drops that entry. Both paths
            // then reload.
            if (ivm.IsDeleteAll)
            {
                Filters.ForEach(f => f.ResetFilter(raiseFilterChanged: false));
                SelectedFilters.Clear();
            }
            else
            {
                ivm.Filter?.ResetFilter(raiseFilterChanged: false);
                SelectedFilters.Remove(ivm);
            }

            // The reload uses the filters as they stand after the reset. If a request is already
            // pending, the reload is only flagged.
            return LoadFiltersAsync();
        }

        private async Task LoadFiltersAsync(CancellationToken cancellationToken = default)
        {
            // Only one request runs at a time. A change made while a request is pending starts no
            // new request of its own; it is noted, and when the pending request returns, its result,
            // built from the filters as they stood before, is dropped and a new request is sent.
            if (IsWaitingForResponse)
            {
                _filtersChangedWhileWaiting = true;
                return;
            }
            IsWaitingForResponse = true;
            // Changes raised while the last result was applied came from the server's selection.
            _filtersChangedWhileWaiting = false;

            // The button is disabled while waiting, so apply cannot be pressed with a product
            // count that no longer matches the selections.
            ApplyAvailable = false;
            var result = await _productsManager.GetFiltersAsync(Argument.CategoryCode, CreateFilterRequestDto(), cancellationToken);

            if (_filtersChangedWhileWaiting)
            {
                // The waiting flag is cleared first so the repeated call is not swallowed by the
                // guard at the top. The repeated call reads the current filters.
                IsWaitingForResponse = false;
                await LoadFiltersAsync(cancellationToken);
                return;
            }

            // On failure the button shows generic text and stays enabled. On success it shows the
            // returned count.
            UpdateApplyButton(result.IsSuccess, () => result.Value.ProductCount);

            if (result.IsSuccess)
            {
                ProcessReceivedFilters(result.Value);
            }
            
            IsWaitingForResponse = false;
        }

        /// <summary>
        /// _result is replaced even when the reply has no filters. In that case the items are left
        /// as they are. Selections reported by the server are written back onto the rebuilt or
        /// updated items.
        /// </summary>
        private void ProcessReceivedFilters(ProductFilterResult value)
        {
            _result = value;

            if (value.Filters.Any())
            {
                SetFilters(value.Filters.Where(f => f.IsCanBeDisplayed()).ToArray(), Filters);

                if (value.SelectedFilters.Any())
                {
                    RestoreFilters(value.SelectedFilters, Filters);
                }
            }
        }

        private void SetFilters(
            IReadOnlyList<ProductFilter> filters,
            ObservableRangeCollection<BaseProductFilterItemViewModel> targetFilters)
        {
            // In-place path: the counts are equal and every existing code is in the reply, so the
            // current items are kept and updated. For example, current {brand, price} with reply
            // {price, brand} takes this path; a reply of {brand, price, color} rebuilds.
            if (filters.Count == targetFilters.Count
                && targetFilters.All(tf => filters.Any(f => f.Code == tf.Code)))
            {
                filters.ForEach(f => targetFilters.FirstOrDefault(tf => tf.Code == f.Code)?.SetFilter(f));
            }
            else
            {
                // Rebuild path: filters of an unknown type are dropped by SelectNotNull. Each new
                // item takes over the selection and usage of the old item with the same code, if
                // there is one.
                var newFilters = filters
                    .SelectNotNull(f => f.Type switch
                    {
                        ProductFilterType.Range => new ProductRangeFilterItemViewModel(this, f),
                        ProductFilterType.Radio => new ProductRadioFilterItemViewModel(this, f),
                        ProductFilterType.Check => new ProductCheckFilterItemViewModel(this, f),
                        ProductFilterType.MultiCheck => new ProductMultiCheckFilterItemViewModel(this, f),
                        _ => (BaseProductFilterItemViewModel)null
                    })
                    .Select(newFilter =>
                    {
                        var currentFilter = targetFilters.FirstOrDefault(f => f.Code == newFilter.Code);

                        var selectedFilter = currentFilter?.GetSelectedFilter();
                        if (selectedFilter is not null)
                        {
                            newFilter.SetSelectedFilter(selectedFilter);
                        }

                        var usage = currentFilter?.GetUsage();
                        if (usage is not null)
                        {
                            newFilter.SetUsage(usage);
                        }
                        return newFilter;
                    })
                    .OrderBy(f => (int)f.Filter.Type)
                    .ThenBy(f => f.Filter.Sort);
                    
                targetFilters.ReplaceRange(newFilters);
            }
        }

        private void RestoreFilters(
            IReadOnlyDictionary<string, object> selectedFilters,
            ObservableRangeCollection<BaseProductFilterItemViewModel> targetFilters)
        {
            // Selected entries whose key matches no item are ignored.
            foreach (var selectedFilter in selectedFilters)
            {
                var filter = targetFilters.FirstOrDefault(f => f.Code == selectedFilter.Key);
                filter?.Restore(selectedFilter);
            }
        }

        private void RestoreFilters(IEnumerable<BaseProductFilterItemViewModel.Usage> usages)
        {
            // Usages are matched to items by filter code. Usages with no matching item are
            // dropped, and items without a usage are untouched.
            if (usages is null) return;

            var filteredFilters = Filters.Join(
                usages,
                i => i.Filter.Code,
                j => j.FilterCode,
                (i, j) => (Filter: i, Usage: j));

            foreach (var (filter, usage) in filteredFilters)
            {
                filter.SetUsage(usage);
            }
        }

        private FilterRequestDto CreateFilterRequestDto()
        {
            // Builds the request from each item's selected (code, value) pair. Items with no
            // selection add nothing.
            var filters = Filters
                .SelectNotNull(filter => filter.GetSelectedFilter())
                .ToDictionary(filter => filter.Item1, filter => filter.Item2);

            // The is_adult value always comes from the initial filter result, not from the items,
            // and overrides any item value under that key.
            if (Argument.FilterResult.SelectedFilters.TryGetValue("is_adult", out var selectAdultsFilters))
            {
                filters["is_adult"] = selectAdultsFilters;
            }

            return new FilterRequestDto(filters);
        }

        public void OnFilterChanged(BaseProductFilterItemViewModel filter)
        {
            // The whole chip list is rebuilt from every item, whatever filter raised the change.
            // The chips use the same type-then-Sort order as the items.
            SelectedFilters.ReplaceRange(Filters
                .Where(a => a.GetSelectedFilter() is not null)
                .Select(d => new SelectedFilterItemViewModel(d))
                .OrderBy(e => (int)e.Filter.Filter.Type)
                .ThenBy(f => f.Filter.Filter.Sort));

            if (SelectedFilters.Count > 0)
            {
                SelectedFilters.Add(new SelectedFilterItemViewModel(null));
            }

            if (_startupCompleted && !_dismissing)
            {
                // The reload is not awaited, so the item that raised the change returns at once.
                LoadFiltersAsync().SafeFireAndForget();
            }
        }

        /// <summary>
        /// The count is passed as a delegate so it is read only on success, when the result value
        /// is valid. For example, 0 gives the not-found text and disables apply, while 3 shows the
        /// count and enables apply. The noun ending comes from DeclineNoun using the three forms
        /// given.
        /// </summary>
        private void UpdateApplyButton(bool isSucces, Func<int> getProductCount)
        {
            if (isSucces)
            {
                var count = getProductCount.Invoke();
                ApplyText = count < 1
                    ? "Товары не найдены"
                    : $"Показать {count} товар{GrammarHelper.DeclineNoun(count, "", "а", "ов")}";

                ApplyAvailable = count > 0;

            }
            else
            {
                ApplyText = "Показать товары";
                ApplyAvailable = true;
            }
        }

        /// <summary>
        /// Usages are taken from every item. TrySetResult is used so completing the caller's task
        /// does not throw if it was already completed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            var result = _applyChanges && _result is not null
                ? new ProductFiltersViewModel.Result(_result, Filters.Select(f => f.GetUsage()).ToArray())
                : null;

            Argument.TaskCompletionSource.TrySetResult(result);
        }

        /// <summary>
        /// Carries the screen's input and, through its base, the task that Dispose completes with a
        /// Result or null.
        /// </summary>
        public sealed class Parameter : BrokeredParameter<Result>
        {
            public Parameter(
                ProductFilterResult filterResult,
                IEnumerable<BaseProductFilterItemViewModel.Usage> usages,
                string categoryCode,
                CancellationToken cancellationToken = default)
                : base(cancellationToken)
            {
                FilterResult = filterResult;
                Usages = usages;
                CategoryCode = categoryCode;
            }

            public ProductFilterResult FilterResult { get; }

            public IEnumerable<BaseProductFilterItemViewModel.Usage> Usages { get; }

            public string CategoryCode { get; }
        }

        /// <summary>
        /// What the caller gets after apply: the last accepted filter result and the usages of the
        /// items.
        /// </summary>
        public sealed class Result
        {
            public Result(ProductFilterResult filters, IEnumerable<BaseProductFilterItemViewModel.Usage> usages)
            {
                Filters = filters;

                Usages = usages;
            }

            public ProductFilterResult Filters { get; }

            public IEnumerable<BaseProductFilterItemViewModel.Usage> Usages { get; }
        }
    }
}
