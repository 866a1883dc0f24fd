/*
 * Runs a product search form: it holds the query text, keeps a filtered history list and three
 * availability flags in step with the autohints service and the history repository, and turns UI
 * commands into searches. Start wires every command and collection to its handler and adds each
 * subscription to CloseDisposable, so the commands do nothing until it has run. A search clears
 * filters and sort in the search repository, asks the manager for products with the current query
 * and an optional category code, then triggers CloseCommand. Choosing a history item or a
 * recommendation sets the query and searches at once, while choosing an autofill only sets the
 * query.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Extensions;
using System.Linq;
using System.Reactive.Linq;

namespace Lanmerio.Common.Ecom.Search
{
    public class SearchProductsFormViewModel : ScreenViewModel
    {
        /// <summary>
        /// Query may be null, in which case the constructor falls back to the repository's current
        /// query.
        /// </summary>
        public class Parameter
        {
            public string Query { get; set; }

            public Parameter(string query = default)
            {
                Query = query;
            }
        }

        /// <summary>
        /// Searching shares InProgress's underlying value, so State cannot tell the two apart.
        /// </summary>
        public enum VisualState
        {
            Default,
            InProgress,
            NoResult,
            Searching = InProgress
        }

        public const int MinSearchQueryLength = 3;
        public const int MaxSearchQueryLength = 30;

        private readonly Parameter _parameter;
        private readonly SearchProductsManager _searchManager;
        private readonly SearchProductsRepository _searchRepository;
        private readonly SearchAutohintsService _autohintsService;
        private readonly SearchQueryHistoryRepository _historyRepository;
        private readonly Func<string, SearchFormHistoryItemViewModel> _searchHistoryItemFactory;
        private readonly IInfoMessageService _infoMessageService;

        /// <summary>
        /// Starts as InProgress and stays so until Start has finished wiring everything.
        /// </summary>
        private VisualState _state = VisualState.InProgress;
        /// <summary>
        /// Starts empty; the constructor replaces it through the SearchQuery setter.
        /// </summary>
        private string _searchQuery = string.Empty;

        /// <summary>
        /// Holds at most three items, rebuilt as a whole by UpdateHistory.
        /// </summary>
        public ObservableRangeCollection<SearchFormHistoryItemViewModel> QueryHistory { get; } = new ObservableRangeCollection<SearchFormHistoryItemViewModel>();

        /// <summary>
        /// Each command property has a private setter that raises change notifications, although
        /// the shown code never reassigns them.
        /// </summary>
        private UICommand _searchCommand = new UICommand();
        private UICommand _clearCommand = new UICommand();
        private UICommand _closeCommand = new UICommand();
        private UICommand _closeParentCommand = new UICommand();
        private UICommand _clearHistoryCommand = new UICommand();

        public UICommand<SearchAutofillItemViewModel> SelectAutofillItemCommand { get; } = new UICommand<SearchAutofillItemViewModel>();
        public UICommand<SearchFormHistoryItemViewModel> SelectHistoryItemCommand { get; } = new UICommand<SearchFormHistoryItemViewModel>();
        public UICommand<SearchFormHistoryItemViewModel> ClearHistoryItemCommand { get; } = new UICommand<SearchFormHistoryItemViewModel>();
        public UICommand<SearchTextRecomItemViewModel> SelectRecomTextItemCommand { get; } = new UICommand<SearchTextRecomItemViewModel>();
        public UICommand<SearchCategoryRecomItemViewModel> SelectRecomCategoryItemCommand { get; } = new UICommand<SearchCategoryRecomItemViewModel>();

        public SearchProductsFormViewModel(Parameter parameter, SearchQueryHistoryRepository historyRepository, SearchProductsManager searchProductsManager, IInfoMessageService infoMessageService,
                                           Func<string, SearchFormHistoryItemViewModel> searchHistoryItemFactory, SearchProductsRepository searchProductsRepository, SearchAutohintsService autohintsService)
        {
            _parameter = parameter;
            _historyRepository = historyRepository;
            _searchManager = searchProductsManager;
            _infoMessageService = infoMessageService;
            _searchHistoryItemFactory = searchHistoryItemFactory;
            _searchRepository = searchProductsRepository;
            _autohintsService = autohintsService;

            // An explicit query in the parameter wins; otherwise the form reopens with the query
            // last stored in the search repository.
            SearchQuery = _parameter.Query ?? _searchRepository.CurrentSearchQuery;
        }

        public VisualState State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        /// <summary>
        /// Fixed display labels for the view.
        /// </summary>
        public string SearchPlaceholder => "Поиск";
        public string HistoryTitle => "История";
        public string RecommendationsTitle => "Часто ищут";
        public string CancelText => "Отменить";
        public string ClearText => "Очистить";
        public string SearchText => "Найти";

        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                // Ordinal equality means setting the same text raises no notification, so the
                // autohint and history refresh in Start does not rerun.
                if (string.Equals(_searchQuery, value, StringComparison.Ordinal))
                {
                    return;
                }
                _searchQuery = value;
                RaisePropertyChanged(nameof(SearchQuery));
            }
        }

        /// <summary>
        /// Change notifications for these flags are raised by the collection subscriptions in
        /// Start, and for the history flag by UpdateHistory.
        /// </summary>
        public bool AutofillsAvailable => Autofills.Count > 0;
        public bool QueryHistoryAvailable => QueryHistory.Count > 0;
        public bool PopularRecomsAvailable => PopularRecoms.Count > 0;
        public bool CategoryRecomsAvailable => CategoryRecoms.Count > 0;

        /// <summary>
        /// The autohints service owns these collections; this class only exposes them and watches
        /// them for changes.
        /// </summary>
        public ObservableRangeCollection<SearchAutofillItemViewModel> Autofills => _autohintsService.Autofills;
        public ObservableRangeCollection<SearchTextRecomItemViewModel> PopularRecoms => _autohintsService.PopularRecoms;
        public ObservableRangeCollection<SearchCategoryRecomItemViewModel> CategoryRecoms => _autohintsService.CategoryRecoms;

        public UICommand SearchCommand
        {
            get => _searchCommand;
            private set => SetProperty(ref _searchCommand, value);
        }

        public UICommand ClearCommand
        {
            get => _clearCommand;
            private set => SetProperty(ref _clearCommand, value);
        }

        public UICommand CloseCommand
        {
            get => _closeCommand;
            private set => SetProperty(ref _closeCommand, value);
        }

        public UICommand CloseParentCommand
        {
            get => _closeParentCommand;
            private set => SetProperty(ref _closeParentCommand, value);
        }

        public UICommand ClearHistoryCommand
        {
            get => _clearHistoryCommand;
            private set => SetProperty(ref _clearHistoryCommand, value);
        }

        public override async Task Start()
        {
            State = VisualState.InProgress;
            await base.Start();
            // The first autohint load is not awaited, so loading the history does not wait on it.
            _autohintsService.UpdateAutohints(SearchQuery).SafeFireAndForget();
            
            // StartWithDefault makes UpdateHistory run once right away and then again on every
            // change to the repository's history collection.
            var history = await _historyRepository.GetSearchQueryHistory();
            history
                .CollectionChangedAsObservable()
                .StartWithDefault()
                .Subscribe(_ => UpdateHistory(history))
                .AddTo(CloseDisposable);

            // Each change of SearchQuery refreshes the autohints for the new text and re-filters
            // the history against it.
            this.OnPropertyChanges(x => x.SearchQuery)
                .PerformDebouncingTask(_ =>
                {
                    _autohintsService.UpdateAutohints(SearchQuery).SafeFireAndForget();
                    UpdateHistory(history);
                    
                    return Task.CompletedTask;
                })
                .Subscribe()
                .AddTo(CloseDisposable);

            // Every command goes through the project's PerformDebouncingTask before its handler
            // runs.
            SearchCommand
                .PerformDebouncingTask(Search)
                .Subscribe()
                .AddTo(CloseDisposable);

            SelectHistoryItemCommand
                .PerformDebouncingTask(HistoryItemSelected)
                .Subscribe()
                .AddTo(CloseDisposable);

            ClearHistoryCommand
                .PerformDebouncingTask(ClearSearchHistory)
                .Subscribe()
                .AddTo(CloseDisposable);

            ClearHistoryItemCommand
                .PerformDebouncingTask(ClearSearchHistoryItem)
                .Subscribe()
                .AddTo(CloseDisposable);

            ClearCommand
                .PerformDebouncingTask(_ =>
                {
                    SearchQuery = string.Empty;
                    
                    return Task.CompletedTask;
                })
                .Subscribe()
                .AddTo(CloseDisposable);

            CloseCommand
                .PerformDebouncingTask(_ =>
                {
                    // Search triggers this command after it completes, but the parent closes only
                    // when the repository's current query is null, empty or whitespace.
                    if (string.IsNullOrWhiteSpace(_searchRepository.CurrentSearchQuery))
                    {
                        CloseParentCommand.Trigger();
                    }
                    
                    return Task.CompletedTask;
                })
                .Subscribe()
                .AddTo(CloseDisposable);

            SelectAutofillItemCommand
                .PerformDebouncingTask(AutofillItemSelected)
                .Subscribe()
                .AddTo(CloseDisposable);

            SelectRecomTextItemCommand
                .PerformDebouncingTask(RecommendationItemSelected)
                .Subscribe()
                .AddTo(CloseDisposable);

            SelectRecomCategoryItemCommand
                .PerformDebouncingTask(RecommendationCategorySelected)
                .Subscribe()
                .AddTo(CloseDisposable);


            // These three subscriptions keep the availability flags current as the service
            // replaces its collections' contents.
            _autohintsService.Autofills
                .CollectionChangedAsObservable()
                .StartWithDefault()
                .Subscribe(_ => RaisePropertyChanged(nameof(AutofillsAvailable)))
                .AddTo(CloseDisposable);
            
            _autohintsService.PopularRecoms
                .CollectionChangedAsObservable()
                .StartWithDefault()
                .Subscribe(_ => RaisePropertyChanged(nameof(PopularRecomsAvailable)))
                .AddTo(CloseDisposable);
            
            _autohintsService.CategoryRecoms
                .CollectionChangedAsObservable()
                .StartWithDefault()
                .Subscribe(_ => RaisePropertyChanged(nameof(CategoryRecomsAvailable)))
                .AddTo(CloseDisposable);
            
            // Default is set only after all subscriptions exist, so the view leaves the progress
            // state once the form can respond.
            State = VisualState.Default;
        }

        private void UpdateHistory(ObservableRangeCollection<string> history)
        {
            // Maps each stored query through the factory and keeps those whose text begins with
            // SearchQuery, ignoring case, then takes the first three. With history "phone case",
            // "Phone", "laptop" and the query "ph", the first two remain. An empty query matches
            // every entry because IndexOf of an empty string returns 0.
            QueryHistory.ReplaceRange(history
                                     .Select(_searchHistoryItemFactory)
                                     .Where(e => e.Text.IndexOf(SearchQuery, StringComparison.OrdinalIgnoreCase) == 0)
                                     .ToList()
                                     .TakeSafe(3));
            
            // QueryHistory is replaced, not just added to, so the flag is raised by hand here.
            RaisePropertyChanged(nameof(QueryHistoryAvailable));
        }

        private Task Search()
        {
            return Search(null);
        }

        /// <summary>
        /// State stays InProgress after the search; closing the form through CloseCommand is what
        /// ends it.
        /// </summary>
        private async Task Search(string categoryCode)
        {
            State = VisualState.InProgress;

            // Filters and sort are reset first so the new query is not narrowed by choices from an
            // earlier search.
            _searchRepository.ClearSearchFilters();
            _searchRepository.ResetSearchSort();
            
            await _searchManager.ProductsBySearchQuery(SearchQuery, categoryCode, true, true);
            // Runs only after the manager's search has completed.
            CloseCommand.Trigger();
        }

        private Task HistoryItemSelected(SearchFormHistoryItemViewModel item)
        {
            // The query is set before searching because Search reads SearchQuery; the change also
            // feeds the refresh pipeline from Start.
            SearchQuery = item.Text;
            return Search();
        }

        private async Task ClearSearchHistory()
        {
            // The progress state covers the repository call and returns to Default once it
            // completes.
            State = VisualState.InProgress;
            await _historyRepository.ClearSearchHistory();
            State = VisualState.Default;
        }

        private async Task ClearSearchHistoryItem(SearchFormHistoryItemViewModel item)
        {
            State = VisualState.InProgress;
            // The entry is removed by its text, so it is the item's text that is passed to the
            // repository.
            await _historyRepository.RemoveSearchHistoryItem(item.Text);
            State = VisualState.Default;
        }

        private Task AutofillItemSelected(SearchAutofillItemViewModel item)
        {
            // Only fills in the text without searching, so the user can keep editing before
            // running the search.
            SearchQuery = item.FullText;
            return Task.CompletedTask;
        }

        private Task RecommendationItemSelected(SearchTextRecomItemViewModel item)
        {
            SearchQuery = item.Title;
            return Search();
        }

        private Task RecommendationCategorySelected(SearchCategoryRecomItemViewModel item)
        {
            // The category title becomes the visible query, and its code is passed to narrow the
            // search to that category.
            SearchQuery = item.Title;
            return Search(item.Code);
        }
    }
}
