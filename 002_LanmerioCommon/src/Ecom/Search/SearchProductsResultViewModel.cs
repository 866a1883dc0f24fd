/*
 * Search results screen that copies the search repository's current results, query and state into
 * bindable properties and loads recommendations to go with them. Query-based recommendations load
 * when there are results; personal recommendations load when the result list is empty. Start wires
 * subscriptions that live until CloseDisposable is disposed. OnResumed adds a store-change
 * subscription to _pauseDisposables, and OnPaused clears it, so re-searching after a store switch
 * only happens while the screen is visible. The _storeChanged flag and _lastSearchStoreId carry a
 * store switch across pauses, so the next resume can search again right away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Reactive.Disposables;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Logs;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Ecom.Search.Models;
using Lanmerio.Common.Recommendations;
using Lanmerio.Common.Recommendations.Models;
using Lanmerio.Common.Recommendations.ViewModels;
using Lanmerio.Common.Ecom.Search.FilterViewModels;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using AsyncAwaitBestPractices;
using EBind;

namespace Lanmerio.Common.Ecom.Search;

public class SearchProductsResultViewModel : ScreenViewModel, IYandexMetricaScreenViewModel
{
    /// <summary>
    /// Holds only the subscriptions created in OnResumed; OnPaused clears it so repeated resumes do
    /// not stack duplicate store-change searches.
    /// </summary>
    private readonly CompositeDisposable _pauseDisposables = new();

    /// <summary>
    /// Starts as an empty list so bindings have a non-null value before Start's first emission.
    /// </summary>
    private IReadOnlyList<ProductItemViewModel> _searchProductResults = new List<ProductItemViewModel>();
    /// <summary>
    /// Active store id recorded after each SearchProductsAsync call; 0 means that method has not
    /// run yet, and OnResumed then skips the store comparison.
    /// </summary>
    private int _lastSearchStoreId;

    private readonly ILogService _logService;
    private readonly SearchProductsManager _searchManager;
    private readonly SearchProductsRepository _searchRepository;
    private readonly SearchAutohintsService _autohintsService;
    /// <summary>
    /// Receives CloseDisposable with each product, so every item view model is tied to this
    /// screen's close lifetime.
    /// </summary>
    private readonly Func<Product, ICollection<IDisposable>, ProductItemViewModel> _viewModelFactory;
    private readonly IEcomContext _ecomContext;

    public UICommand<SearchAutofillItemViewModel> SelectAutofillItemCommand { get; } = new();

    private UICommand<ProductDetailsViewModel.Parameter> _navigateToDetailsCommand = new();
    public UICommand<ProductItemViewModel> ShowQtyDialogCommand { get; } = new();
    public UICommand<ProductReviewsViewModel.Parameter> OpenReviewsCommand { get; } = new();

    /// <summary>
    /// Maps a raw query string to the form parameter, which lets Start open the form with an empty
    /// query via Trigger(string.Empty).
    /// </summary>
    private UICommand<SearchProductsFormViewModel.Parameter, string> _openSearchFormCommand = new(query =>
        new SearchProductsFormViewModel.Parameter(query));

    private UICommand _openSearchFormWithClearCommand = new();
    private UICommand _openSearchSortsCommand = new();
    private UICommand _openSearchFiltersCommand = new();
    private UICommand _closeCommand = new();
    private UICommand _resetSearchCommand = new();
    private UICommand _fullCloseCommand = new();
    private UICommand<string> _loadRecommendationsCommand = new();
    private UICommand _loadEmptyRecommendationsCommand = new();

    /// <summary>
    /// Set by the active-store subscription or by OnResumed, read by OnResumed to decide whether to
    /// search immediately, and cleared at the start of SearchProductsAsync.
    /// </summary>
    private bool _storeChanged;

    public SearchProductsResultViewModel(
        SearchProductsManager productsManager,
        ILogService logService,
        Func<Product, ICollection<IDisposable>, ProductItemViewModel> viewmModelFactory,
        IEcomContext ecomContext,
        RecommendationsViewModel recommendations,
        RecommendationsViewModel emptyRecommendations,
        SearchProductsRepository searchProductsRepository,
        SearchAutohintsService autohintsService)
    {
        _searchManager = productsManager;
        _logService = logService;
        _viewModelFactory = viewmModelFactory;
        _ecomContext = ecomContext;
        _searchRepository = searchProductsRepository;
        _autohintsService = autohintsService;

        // Two separate instances: one receives search-phrase recommendations, the other receives
        // personal recommendations for the empty state.
        Recommendations = recommendations.Setup(CloseDisposable, this);
        EmptyRecommendations = emptyRecommendations.Setup(CloseDisposable, this);
    }

    public string SearchPlaceholder => "Поиск товаров";
    public string EmptySearchTitle => "Ничего не найдено.";
    public string EmptySearchSubtitle => "Попробуйте изменить\nусловия поиска.";
    public string EmptySearchButton => "Изменить запрос";
    public string CancelButton => "Отменить";

    protected override string ScreenName => "Item_list_search";

    /// <summary>
    /// Has no backing field; Start raises its change notification whenever the Autofills collection
    /// changes.
    /// </summary>
    public bool AutofillsAvailable => Autofills.Count > 0;
    public ObservableRangeCollection<SearchAutofillItemViewModel> Autofills => _autohintsService.Autofills;

    public IReadOnlyList<ProductItemViewModel> SearchProductResults
    {
        get => _searchProductResults;
        private set => SetField(ref _searchProductResults, value);
    }

    public UICommand<ProductDetailsViewModel.Parameter> NavigateToDetailsCommand
    {
        get => _navigateToDetailsCommand;
        private set => SetField(ref _navigateToDetailsCommand, value);
    }

    public UICommand<SearchProductsFormViewModel.Parameter, string> OpenSearchFormCommand
    {
        get => _openSearchFormCommand;
        private set => SetField(ref _openSearchFormCommand, value);
    }

    public UICommand OpenSearchFormWithClearCommand
    {
        get => _openSearchFormWithClearCommand;
        private set => SetField(ref _openSearchFormWithClearCommand, value);
    }

    public UICommand OpenSearchSortsCommand
    {
        get => _openSearchSortsCommand;
        private set => SetField(ref _openSearchSortsCommand, value);
    }

    public UICommand OpenSearchFiltersCommand
    {
        get => _openSearchFiltersCommand;
        private set => SetField(ref _openSearchFiltersCommand, value);
    }

    public UICommand CloseCommand
    {
        get => _closeCommand;
        private set => SetField(ref _closeCommand, value);
    }

    public UICommand ResetSearchCommand
    {
        get => _resetSearchCommand;
        private set => SetField(ref _resetSearchCommand, value);
    }

    public UICommand FullCloseCommand
    {
        get => _fullCloseCommand;
        private set => SetField(ref _fullCloseCommand, value);
    }

    /// <summary>
    /// Private triggers only; Start consumes them through PerformDebouncingTask, which runs the two
    /// recommendation loaders.
    /// </summary>
    private UICommand<string> LoadRecommendationsCommand
    {
        get => _loadRecommendationsCommand;
        set => SetField(ref _loadRecommendationsCommand, value);
    }

    private UICommand LoadEmptyRecommendationsCommand
    {
        get => _loadEmptyRecommendationsCommand;
        set => SetField(ref _loadEmptyRecommendationsCommand, value);
    }

    public RecommendationsViewModel Recommendations { get; }
    public RecommendationsViewModel EmptyRecommendations { get; }

    /// <summary>
    /// StartWith pushes the current state first, so a subscriber gets a value at once instead of
    /// waiting for the next change. The result is true only for NotFound.
    /// </summary>
    public IObservable<bool> WhenEmptyState => _searchRepository
        .OnPropertyChanges(r => r.CurrentSearchState)
        .StartWith(_searchRepository.CurrentSearchState)
        .Select(x => x == SearchVisualState.NotFound);

    /// <summary>
    /// Pass-through without its own notification; Start raises PropertyChanged for it when the
    /// repository's CurrentSearchState changes.
    /// </summary>
    public SearchVisualState SearchState => _searchRepository.CurrentSearchState;
    public string SearchQuery => _searchRepository.CurrentSearchQuery;

    private string _productCountText = string.Empty;

    public string ProductCountText
    {
        get => _productCountText;
        private set
        {
            // Ordinal comparison skips a notification when the text is unchanged, for example when
            // the same 12 results are re-emitted.
            if (string.Equals(_productCountText, value, StringComparison.Ordinal))
                return;

            _productCountText = value;
            RaisePropertyChanged();
        }
    }

    private bool _filtersAvailable;

    public bool FiltersAvailable
    {
        get => _filtersAvailable;
        private set
        {
            if (_filtersAvailable == value)
                return;

            _filtersAvailable = value;
            RaisePropertyChanged();
        }
    }

    private bool _filtersSelected;

    public bool FiltersSelected
    {
        get => _filtersSelected;
        private set
        {
            if (_filtersSelected == value)
                return;

            _filtersSelected = value;
            RaisePropertyChanged();
        }
    }

    #region IYandexMetricaScreenViewModel

    string? IYandexMetricaScreenViewModel.ScreenNameForBaseEvents => "Searchlist";
    string IYandexMetricaScreenViewModel.ScreenName => "Searchlist";

    #endregion
    public override async Task Start()
    {
        await base.Start();

        // Lives until close, so a store switch while the screen is paused still sets the flag that
        // OnResumed checks.
        _ecomContext
            .OnPropertyChanges(ec => ec.ActiveStore)
            .Subscribe(_ => _storeChanged = true)
            .AddTo(CloseDisposable);

        // StartWithDefault runs the handler once immediately, so results already in the repository
        // are shown without waiting for a collection change.
        _searchRepository.CurrentSearchResults
            .CollectionChangedAsObservable()
            .StartWithDefault()
            .Subscribe(_ =>
            {
                // Each emission rebuilds the whole list with new item view models, all registered
                // in CloseDisposable.
                SearchProductResults = _searchRepository.CurrentSearchResults
                    .Select(p => _viewModelFactory(p, CloseDisposable))
                    .ToList();

                ProductCountText = $"Найдено {_searchRepository.CurrentSearchResults.Count} товаров";

                FiltersAvailable = _searchRepository.CurrentSearchFilters.Any();
                FiltersSelected = _searchRepository.CurrentSearchFilters
                    .Any(f => f.GetSelectedFilter() is not null);

                // An empty result triggers personal recommendations and returns. With results but
                // a blank or whitespace query, no recommendations are requested.
                if (_searchRepository.CurrentSearchResults.Count < 1)
                {
                    LoadEmptyRecommendationsCommand.Trigger();
                    return;
                }

                // загружаем рекомендации
                if (!string.IsNullOrWhiteSpace(_searchRepository.CurrentSearchQuery))
                {
                    LoadRecommendationsCommand.Trigger(_searchRepository.CurrentSearchQuery);
                }
            }).AddTo(CloseDisposable);

        // The clearing variant reuses the form command with an empty query rather than holding its
        // own navigation.
        OpenSearchFormWithClearCommand
            .Subscribe(_ => OpenSearchFormCommand.Trigger(string.Empty))
            .AddTo(CloseDisposable);

        _searchRepository.OnPropertyChanges(r => r.CurrentSearchState)
            .Subscribe(_ => RaisePropertyChanged(nameof(SearchState)))
            .AddTo(CloseDisposable);

        // DisposableDelegate attaches the handler now and detaches it when CloseDisposable is
        // disposed. A reset raised by the manager fully closes this screen.
        _searchManager.OnSearchReset += new DisposableDelegate<EventHandler>(
                (_, _) => FullCloseCommand.Trigger(),
                d => _searchManager.OnSearchReset -= d)
            .AddTo(CloseDisposable);

        _searchRepository.OnPropertyChanges(r => r.CurrentSearchQuery)
            .Subscribe(_ =>
            {
                // Autohints refresh is not awaited; the query notification is raised without
                // waiting for new hints.
                _autohintsService.UpdateAutohints(SearchQuery).SafeFireAndForget();
                RaisePropertyChanged(nameof(SearchQuery));
            })
            .AddTo(CloseDisposable);

        LoadRecommendationsCommand
            .PerformDebouncingTask(LoadRecommendations)
            .Subscribe()
            .AddTo(CloseDisposable);

        LoadEmptyRecommendationsCommand
            .PerformDebouncingTask(LoadRecommendationsForEmptyScreen)
            .Subscribe()
            .AddTo(CloseDisposable);

        // Closing is routed through ResetSearchCommand, so close and reset share one path into the
        // manager's ResetSearchState.
        CloseCommand
            .Subscribe(_ => ResetSearchCommand.Trigger())
            .AddTo(CloseDisposable);

        ResetSearchCommand
            .Subscribe(_ => _searchManager.ResetSearchState())
            .AddTo(CloseDisposable);

        _autohintsService.Autofills
            .CollectionChangedAsObservable()
            .StartWithDefault()
            .Subscribe(_ => RaisePropertyChanged(nameof(AutofillsAvailable)))
            .AddTo(CloseDisposable);
            
        SelectAutofillItemCommand
            .PerformDebouncingTask(OnAutofillSelected)
            .Subscribe()
            .AddTo(CloseDisposable);
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();
        _logService.LogInfo("SearchProductsResultViewModel",
            "Открыт экран с результатами поиска",
            LogType.UserAction,
            SystemType.MobileApp);

        // Переоткрытие поиска при смене магазина
        if (_lastSearchStoreId != 0 && _lastSearchStoreId != _ecomContext.ActiveStore.Id)
        {
            _storeChanged = true;
        }

        // Where drops store-change events unless the query is longer than 3 characters (4
        // characters pass, 3 do not). StartWithIf is placed after Where, so the injected current
        // store bypasses that length check. PerformSamplingTask then runs SearchProductsAsync with
        // the query current at that moment.
        _ecomContext.OnPropertyChanges(ec => ec.ActiveStore)
            .Where(_ => SearchQuery.Length > 3)
            .StartWithIf(_storeChanged, _ecomContext.ActiveStore)
            .PerformSamplingTask(_ => SearchProductsAsync(SearchQuery))
            .Subscribe()
            .AddTo(_pauseDisposables);
    }

    private async Task SearchProductsAsync(string query)
    {
        // Cleared before the await, so a store switch during the search sets the flag again for
        // the next resume.
        _storeChanged = false;

        Result<SearchProducts, DomainError> result = await _searchManager
            .ProductsBySearchQuery(query);

        // Recorded whether the search succeeded or failed, so OnResumed compares against the store
        // of the last attempt.
        _lastSearchStoreId = _ecomContext.ActiveStore.Id;

        // A failure and a zero-product success are treated alike: both show personal
        // recommendations instead of search-based ones.
        if (result.IsFailure || result.Value.Products.Count < 1)
        {
            LoadEmptyRecommendationsCommand.Trigger();
            return;
        }

        LoadRecommendationsCommand.Trigger(query);
    }

    public override Task OnPaused()
    {
        // CompositeDisposable.Clear disposes the resume subscriptions but keeps the container
        // usable for the next OnResumed.
        _pauseDisposables.Clear();
        return base.OnPaused();
    }

    public void NavigateToProductDetails(ProductItemViewModel productItemViewModel)
    {
        // Only the product code is passed to the details screen.
        string code = productItemViewModel.Product.Code;
        _navigateToDetailsCommand.Trigger(new ProductDetailsViewModel.Parameter(code));
    }

    private async Task LoadRecommendations(string searchPhrase)
    {
        // The active store id is sent as a string alongside the phrase, and ReplaceExisting marks
        // the request to replace what is already loaded.
        LoadRequest? request = new RecommendationBuilder()
            .AddSearch("Поисковые рекомендации", "search_bottom", _ecomContext.ActiveStore.Id.ToString(), searchPhrase)
            .SetRefreshMode(RefreshMode.ReplaceExisting)
            .Build();

        await Recommendations.Load(request);
    }
    
    private async Task OnAutofillSelected(SearchAutofillItemViewModel model)
    {
        // Filters and sort are reset before searching, so the selected hint's full text is
        // searched without earlier refinements.
        _searchRepository.ClearSearchFilters();
        _searchRepository.ResetSearchSort();

        // The returned result is discarded here.
        await _searchManager.ProductsBySearchQuery(model.FullText);
    }
    
    private async Task LoadRecommendationsForEmptyScreen()
    {
        // Personal recommendations need no query, only the active store id, so they work even when
        // the search text is empty.
        LoadRequest? request = new RecommendationBuilder()
            .AddPersonal("Персональные рекомендации", "search_empty_screen", _ecomContext.ActiveStore.Id.ToString())
            .SetRefreshMode(RefreshMode.ReplaceExisting)
            .Build();

        await EmptyRecommendations.Load(request);
    }
}
