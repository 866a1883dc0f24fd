/*
 * Backs a search filter screen: it shows the repository's filter copies, the chips for active
 * selections, and an apply button whose label reports how many products match. Start wires
 * everything together. A change to the repository's filter collection rebuilds Filters and the
 * per-filter open subscriptions, and FilterChanged refreshes the chips and reloads the count. The
 * apply command writes each selection into the repository's CurrentSearchFilters, starts the
 * product search and closes the screen. The count request loops on a shared volatile flag so that
 * changes made while it awaits are not lost. The file also holds a small view model that only
 * stores a text.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Search.FilterViewModels;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Ecom.Search.Models;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;
using EBind;

namespace Lanmerio.Common.Ecom.Search
{
    /// <summary>
    /// Commands do nothing until Start has subscribed them, and every subscription is tied to
    /// CloseDisposable.
    /// </summary>
    public class SearchFiltersViewModel : ScreenViewModel
    {
        private readonly SearchProductsRepository _searchRepository;
        private readonly SearchProductsManager _searchManager;
        /// <summary>
        /// Holds the subscriptions to each filter's open command; it is disposed and replaced
        /// whenever Filters is rebuilt.
        /// </summary>
        private CompositeDisposable _filtersDisposable;
        private bool _applyAvailable;
        private bool _isWaitingForResponse;
        /// <summary>
        /// Starts true so the first LoadProductCount performs at least one request; UpdateFilters
        /// sets it again while a request may be awaiting.
        /// </summary>
        private volatile bool _pendingRequests = true;
        private string _applyText = "Применить";
        private ObservableRangeCollection<SelectedFilterItemViewModel> _selectedFilters = new ObservableRangeCollection<SelectedFilterItemViewModel>();
        private ObservableRangeCollection<BaseFilterItemViewModel> _filters = new ObservableRangeCollection<BaseFilterItemViewModel>();
        private UICommand _applyFiltersCommand = new UICommand();
        private UICommand _closeCommand = new UICommand();
        private UICommand<SelectedFilterItemViewModel> _selectedFilterSelectedCommand = new UICommand<SelectedFilterItemViewModel>();
        /// <summary>
        /// Maps a multi-check filter item to a Parameter that carries only its Code.
        /// </summary>
        private UICommand<SearchMultiCheckFilterViewModel.Parameter, MultiCheckFilterItemViewModel>? _openMultiCheckCommand = new UICommand<SearchMultiCheckFilterViewModel.Parameter, MultiCheckFilterItemViewModel>(filter => new SearchMultiCheckFilterViewModel.Parameter(filter.Code));
        private UICommand<SearchRadioFilterViewModel.Parameter, RadioFilterItemViewModel>? _openRadioCheckCommand = new UICommand<SearchRadioFilterViewModel.Parameter, RadioFilterItemViewModel>(filter => new SearchRadioFilterViewModel.Parameter(filter.Code));
        private UICommand _loadProductCountCommand = new UICommand();

        public SearchFiltersViewModel(SearchProductsRepository repository, SearchProductsManager manager)
        {
            _searchRepository = repository;
            _searchManager = manager;
        }

        public string Title => "Фильтр";

        /// <summary>
        /// Each setter raises PropertyChanged only when the value actually differs.
        /// </summary>
        public string ApplyText
        {
            get => _applyText;
            private set
            {
                if (_applyText == value) return;
                _applyText = value;
                RaisePropertyChanged();
            }
        }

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

        public ObservableRangeCollection<SelectedFilterItemViewModel> SelectedFilters
        {
            get => _selectedFilters;
            private set
            {
                if (Equals(_selectedFilters, value)) return;
                _selectedFilters = value;
                RaisePropertyChanged();
            }
        }

        public ObservableRangeCollection<BaseFilterItemViewModel> Filters
        {
            get => _filters;
            private set
            {
                if (Equals(_filters, value)) return;
                _filters = value;
                RaisePropertyChanged();
            }
        }

        public UICommand ApplyFiltersCommand
        {
            get => _applyFiltersCommand;
            private set
            {
                if (Equals(_applyFiltersCommand, value)) return;
                _applyFiltersCommand = value;
                RaisePropertyChanged();
            }
        }

        public UICommand CloseCommand
        {
            get => _closeCommand;
            private set
            {
                if (Equals(_closeCommand, value)) return;
                _closeCommand = value;
                RaisePropertyChanged();
            }
        }

        public UICommand<SelectedFilterItemViewModel> SelectedFilterSelectedCommand
        {
            get => _selectedFilterSelectedCommand;
            private set
            {
                if (Equals(_selectedFilterSelectedCommand, value)) return;
                _selectedFilterSelectedCommand = value;
                RaisePropertyChanged();
            }
        }

        public UICommand<SearchMultiCheckFilterViewModel.Parameter, MultiCheckFilterItemViewModel>? OpenMultiCheckCommand
        {
            get => _openMultiCheckCommand;
            private set
            {
                if (Equals(_openMultiCheckCommand, value)) return;
                _openMultiCheckCommand = value;
                RaisePropertyChanged();
            }
        }

        public UICommand<SearchRadioFilterViewModel.Parameter, RadioFilterItemViewModel>? OpenRadioCheckCommand
        {
            get => _openRadioCheckCommand;
            private set
            {
                if (Equals(_openRadioCheckCommand, value)) return;
                _openRadioCheckCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Private trigger for LoadProductCount, debounced in Start; UpdateFilters fires it.
        /// </summary>
        private UICommand LoadProductCountCommand
        {
            get => _loadProductCountCommand;
            set
            {
                if (Equals(_loadProductCountCommand, value)) return;
                _loadProductCountCommand = value;
                RaisePropertyChanged();
            }
        }

        public override async System.Threading.Tasks.Task Start()
        {
            await base.Start();
            // The handler ignores the emitted value, so any change to the filter collection
            // triggers a full rebuild of Filters and its subscriptions.
            _searchRepository.GetSearchFiltersCopy()
                .CollectionChangedAsObservable()
                .StartWithDefault(1u)
                .Subscribe(_ =>
                {
                    // Dropping the old subscriptions first stops replaced items from still firing
                    // the open commands and keeps subscriptions from piling up.
                    _filtersDisposable?.Dispose();
                    _filtersDisposable = new CompositeDisposable();
                    Filters.ReplaceRange(_searchRepository.CurrentSearchFiltersCopy);
                    Filters
                        .SelectNotNull(f => f as MultiCheckFilterItemViewModel)
                        .ForEach(ivm =>
                        {
                            ivm.OpenMulticheckCommand
                                .Subscribe(_ => OpenMultiCheckCommand.Trigger(ivm))
                                .AddTo(_filtersDisposable);
                        });
                    Filters
                        .SelectNotNull(f => f as RadioFilterItemViewModel)
                        .ForEach(ivm =>
                        {
                            ivm.OpenRadioCommand
                                .Subscribe(_ => OpenRadioCheckCommand.Trigger(ivm))
                                .AddTo(_filtersDisposable);
                        });
                    // Refreshes the chips only; no count request is made here.
                    UpdateFilters(false);
                })
                .AddTo(CloseDisposable);
            
            ApplyFiltersCommand
                .PerformDebouncingTask(_ =>
                {
                    // Apply is ignored while a count is loading or when the last count was zero.
                    if (!ApplyAvailable) return System.Threading.Tasks.Task.CompletedTask;
                    Filters.ForEach(f =>
                    {
                        var selectedFilter = f.GetSelectedFilter();
                        var searchFilter = _searchRepository.CurrentSearchFilters
                            .FirstOrDefault(x => x.Filter.Code == f.Code);
                        // Items are matched to CurrentSearchFilters by Code, so an item with no
                        // match is skipped. A null selection clears the stored filter, and any
                        // other selection is copied into it.
                        if (selectedFilter is null)
                        {
                            searchFilter?.ResetFilter(false);
                        }
                        else
                        {
                            searchFilter?.SetSelectedFilter(selectedFilter);
                        }
                    });
                    // The search is not awaited, so the screen closes at once.
                    _searchManager.ProductsBySearchQuery().SafeFireAndForget();
                    CloseCommand.Trigger();
                    return System.Threading.Tasks.Task.CompletedTask;
                })
                .Subscribe()
                .AddTo(CloseDisposable);
            
            SelectedFilterSelectedCommand
                .PerformDebouncingTask(ivm =>
                {
                    // Delete-all resets both the repository copies and the displayed filters, then
                    // rebuilds the chips and requests a new count directly.
                    if (ivm.IsDeleteAll)
                    {
                        _searchRepository.CurrentSearchFiltersCopy.ForEach(f => f.ResetFilter(false));
                        Filters.ForEach(f => f.ResetFilter(false));
                        UpdateFilters(true);
                    }
                    else
                    {
                        // Clears the repository copy with the same Code as the chip's filter, then
                        // resets the chip's own filter with true; Filter may be null, so both
                        // calls are null-conditional.
                        var searchFilter = _searchRepository.CurrentSearchFiltersCopy.FirstOrDefault(f => f.Code == ivm.Filter?.Code);
                        searchFilter?.ResetFilter(false);
                        
                        ivm.Filter?.ResetFilter(true);
                    }
                    return System.Threading.Tasks.Task.CompletedTask;
                })
                .Subscribe()
                .AddTo(CloseDisposable);
            
            LoadProductCountCommand
                .PerformDebouncingTask(LoadProductCount)
                .Subscribe()
                .AddTo(CloseDisposable);

            // The delegate wrapper removes the handler from FilterChanged when CloseDisposable is
            // disposed.
            _searchRepository.FilterChanged += new DisposableDelegate<EventHandler<BaseFilterItemViewModel>>(
                    new EventHandler<BaseFilterItemViewModel>(OnFilterChanged),
                    handler => _searchRepository.FilterChanged -= handler)
                .AddTo(CloseDisposable);
            // Sets the initial button state from the current result count, before any count
            // request has finished.
            UpdateApplyButton(_searchRepository.SearchResult.Count);
            // Returns early so execution does not fall into the local handler below.
            return;

            void OnFilterChanged(object sender, BaseFilterItemViewModel args)
            {
                UpdateFilters();
            }
        }
        
        /// <summary>
        /// Rebuilds the chips from the filters that have a selection, ordered by filter type and
        /// then by Sort. One extra entry built with a null filter is appended when there is at
        /// least one chip, so two selections give three entries.
        /// </summary>
        private void UpdateFilters(bool updateCount = true)
        {
            SelectedFilters.ReplaceRange(
                Filters
                    .Where(filter => filter.GetSelectedFilter() != null)
                    .Select(filter => new SelectedFilterItemViewModel(filter))
                    .OrderBy(filter => (int)filter.Filter.Filter.Type)
                    .ThenBy(filter => filter.Filter.Filter.Sort));
            if (SelectedFilters.Count > 0)
            {
                SelectedFilters.Add(new SelectedFilterItemViewModel(null));
            }

            if (updateCount)
            {
                // Setting the flag before the trigger means a LoadProductCount already awaiting in
                // its loop will run another request.
                _pendingRequests = true;
                LoadProductCountCommand.Trigger();
            }
        }

        /// <summary>
        /// Disables apply while counting and repeats the request until no change has arrived during
        /// the last await. Example: two filter changes during one request set the flag once, so
        /// exactly one more request runs, and only that last result is used.
        /// </summary>
        private async System.Threading.Tasks.Task LoadProductCount()
        {
            Result<SearchResult, DomainError> result = default;

            ApplyAvailable = false;
            IsWaitingForResponse = true;
            while (_pendingRequests)
            {
                _pendingRequests = false;
                // The count is taken for the current query and the repository's filter copies, not
                // for CurrentSearchFilters.
                result = await _searchManager.ProductCountBySearchQuery(_searchRepository.CurrentSearchQuery, _searchRepository.CurrentSearchFiltersCopy);
            }
            IsWaitingForResponse = false;
            var countResult = _searchManager.ProductCountBySearchResult(result);

            // When counting fails, apply still stays enabled with a generic label, so the search
            // can run anyway.
            if (countResult.IsFailure)
            {
                ApplyText = "Показать товары";
                ApplyAvailable = true;
            }
            else
            {
                UpdateApplyButton(countResult.Value);
            }
            
            // Passes false so the chip refresh does not start another count request.
            UpdateFilters(false);
        }

        private void UpdateApplyButton(int count)
        {
            // Example: 0 gives the not-found label, and 1500 shows "1000+". The noun suffix comes
            // from the unclamped count through one of the three suffix forms passed in.
            ApplyText = count < 1 ? "Товары не найдены" : $"Показать {(count > 1000 ? "1000+" : count.ToString())} товар{GrammarHelper.DeclineNoun(count, "", "а", "ов")}";
            // Apply is enabled only when at least one product matched.
            ApplyAvailable = count > 0;
        }
    }

    /// <summary>
    /// Holds a single text, set by the constructor and also writable through its public setter.
    /// </summary>
    public class SearchFormHistoryItemViewModel
    {
        public string Text { get; set; }
        public SearchFormHistoryItemViewModel(string text)
        {
            Text = text;
        }
    }
}
