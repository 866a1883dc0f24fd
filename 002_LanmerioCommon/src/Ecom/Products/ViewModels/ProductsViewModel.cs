/*
 * Drives a paged product list screen whose items come by category, brand, promo-only or cashback,
 * with sort, category filters, promo banners, recommendations and an 18+ age gate. Start runs
 * LoadAll, which first resolves the category path and then loads the first page, sort types,
 * filter options and banners together; later pages come through a debounced subject fed by
 * LoadNextPage while the screen is resumed. Sort and filter choices are made on other screens
 * reached through data broker tokens and awaited with WaitForResultAsync, after which
 * ReloadProducts refetches from offset zero. The fields _selectedSort, _selectedCategoryCodes and
 * _isAdult feed every Load call, so changing them before a reload changes what is fetched. A
 * change of active store leads to a full LoadAll, at once while resumed or on the next resume
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Managers.Dialogs;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Recommendations;
using Lanmerio.Common.Recommendations.ViewModels;
using CSharpFunctionalExtensions;
using JetBrains.Annotations;

namespace Lanmerio.Common.Ecom.Products.ViewModels;

[UsedImplicitly]
public class ProductsViewModel : ScreenViewModel, IYandexMetricaScreenViewModel
{
    /// <summary>
    /// Page size and offset step: page n starts at n * 25, so the third page (nextPageCount 2) is
    /// fetched at offset 50.
    /// </summary>
    private const int ItemsPerPage = 25;

    private readonly ProductsViewModel.Parameter _parameter;
    private readonly IProductsManager _productsManager;
    private readonly IProductsRepository _productsRepository;
    private readonly DefaultErrorTranslator _errorTranslator;
    private readonly IEcomContext _ecomContext;
    private readonly ILogService _logService;
    private readonly ICategoryRepository _categoryRepository;
    private readonly IAdminContext _adminContext;
    private readonly ICurrentStoreSelectDialog _currentStoreSelectDialog;
    private readonly IDataBroker _dataBroker;
    private readonly IUserContext _userContext;
    private readonly Func<Product, ICollection<IDisposable>, ProductItemViewModel> _viewModelFactory;

    /// <summary>
    /// Set once the age dialog has been shown; from then on CheckAgeGate answers from the stored
    /// agreement without asking again.
    /// </summary>
    private bool _ageWasRequested;
    /// <summary>
    /// Set by LoadFilters when subcategories only come from the second-level lookup; filter options
    /// are then the children of the category matching the parameter code. Nothing in this class
    /// sets it back to false.
    /// </summary>
    private bool _isSecondLevelCategory;

    /// <summary>
    /// Index of the last page requested, 0 being the first. LoadProducts resets it,
    /// LoadNextPageCommand raises it before fetching and lowers it again on failure so the same
    /// offset is retried.
    /// </summary>
    private int nextPageCount;
    /// <summary>
    /// True once a next-page fetch returns no items; further next-page requests return at once
    /// until LoadProducts resets it.
    /// </summary>
    private bool _loadedAll;
    /// <summary>
    /// Set by the subscription made in Start, which outlives pauses; OnResumed reloads everything
    /// when it finds it set.
    /// </summary>
    private bool _activeStoreWasChanged;
    /// <summary>
    /// Null means no explicit sort is sent; cashback lists start with cashbackValue descending.
    /// </summary>
    private ProductSortType _selectedSort;

    /// <summary>
    /// Built by LoadParentCategoryInfo; while null, OnResumed sends no screen event.
    /// </summary>
    private string _firebaseScreenName;
    /// <summary>
    /// The screen name with underscores turned into slashes, used for recommendations and category
    /// analytics.
    /// </summary>
    private string _recommendationsCategoryPath;

    /// <summary>
    /// Null until GetSortTypes finishes; afterwards holds the server list or a single default
    /// entry.
    /// </summary>
    private List<Lanmerio.Common.Ecom.ProducModels.ProductSortType> _sortTypes;

    /// <summary>
    /// Fed by LoadNextPage; only the subscription made in OnResumed turns its signals into page
    /// fetches.
    /// </summary>
    private readonly Subject<Unit> _loadMore = new();
    private readonly Subject<ProductSortType> _onSortSelected = new();

    /// <summary>
    /// Highest item index already reported to analytics; -1 means none yet.
    /// </summary>
    private int _lastVisibleItem = -1;
    /// <summary>
    /// Whether adult products are requested; starts true and, once the age gate is declined, stays
    /// false for the life of this view model.
    /// </summary>
    private bool _isAdult = true;

    /// <summary>
    /// Category codes chosen on the filter screen; passed to every Load and used to mark filter
    /// options as selected.
    /// </summary>
    private List<string> _selectedCategoryCodes = new();

    /// <summary>
    /// Returns a new empty list on each read when the parameter has no breadcrumbs.
    /// </summary>
    private List<string> Breadcrumbs => _parameter.Breadcrumbs ?? new List<string>();

    /// <summary>
    /// Rebuilt by LoadFilters, its Selected flags synced by OpenFiltersAsync, and handed to the
    /// filter screen as the available options.
    /// </summary>
    private List<ProductsFilterItemViewModel> FilterOptions { get; } = new();

    [UsedImplicitly] 
    public ObservableRangeCollection<ProductItemViewModel> Products { get; } = new();

    /// <summary>
    /// LoadPromotions replaces this collection's contents in place rather than assigning it, so
    /// updates reach the view through the collection's own change events.
    /// </summary>
    [UsedImplicitly]
    public ObservableRangeCollection<SalesAndNewsItemViewModel> SalesBannerList
    {
        get => _salesBannerList;
        private set
        {
            if (Equals(_salesBannerList, value))
                return;
            _salesBannerList = value;
            RaisePropertyChanged();
        }
    }

    [UsedImplicitly] public UICommand<ProductDetailsViewModel.Parameter> NavigateToProductDetailsCommand { get; } = new();

    [UsedImplicitly] public UICommand<ProductReviewsViewModel.Parameter> OpenReviewsCommand { get; } = new();

    /// <summary>
    /// Triggered after each ReloadProducts so the view learns the whole list was replaced.
    /// </summary>
    [UsedImplicitly] public UICommand OnItemsResetCommand { get; } = new();

    [UsedImplicitly] public UICommand NavigateBackCommand { get; } = new();

    [UsedImplicitly] public UICommand<BrokerToken> OpenSortCommand { get; } = new();

    [UsedImplicitly] public UICommand<ProductItemViewModel> ShowQtyDialogCommand { get; } = new();
    [UsedImplicitly] public UICommand<BrokerToken> OpenFiltersCommand { get; } = new();

    [UsedImplicitly]
    public UICommand<WebViewModel.Parameter> OpenBannerRulesCommand
    {
        get => _openBannerRulesCommand;
        private set
        {
            if (Equals(_openBannerRulesCommand, value))
                return;

            _openBannerRulesCommand = value;
            RaisePropertyChanged();
        }
    }

    [UsedImplicitly] public string SearchPlaceholder => "Поиск товаров";

    [UsedImplicitly] public string OkEmptyText => "Понятно";

    [UsedImplicitly] public string EmptyOffersText => "Скоро появятся новые предложения";

    [UsedImplicitly] public RecommendationsViewModel Recommendations { get; }

    public string Title
    {
        get => _title;
        private set
        {
            if (string.Equals(_title, value, StringComparison.Ordinal))
                return;

            _title = value;
            RaisePropertyChanged();
        }
    }

    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value)
                return;

            _state = value;
            RaisePropertyChanged();
        }
    }

    public string ErrorTitle
    {
        get => _errorTitle;
        set
        {
            if (string.Equals(_errorTitle, value, StringComparison.Ordinal))
                return;

            _errorTitle = value;
            RaisePropertyChanged();
        }
    }

    public string EmptyGoodsTitle => "Скоро появятся новые предложения";

    public string ErrorMessage
    {
        get => _errorMessage;
        set
        {
            if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
                return;

            _errorMessage = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Read straight from the user context; no change notification is raised for it here.
    /// </summary>
    public bool IsCodeAvailable => _userContext.Authorized;

    public bool IsSortButtonVisible
    {
        get => _isSortButtonVisible;
        set
        {
            if (_isSortButtonVisible == value)
                return;

            _isSortButtonVisible = value;
            RaisePropertyChanged();
        }
    }

    public bool IsFiltersButtonBadgeVisible
    {
        get => _isFiltersButtonBadgeVisible;
        set
        {
            if (_isFiltersButtonBadgeVisible == value)
                return;

            _isFiltersButtonBadgeVisible = value;
            RaisePropertyChanged();
        }
    }

    public bool HasBanners
    {
        get => _hasBanners;
        set
        {
            if (_hasBanners == value)
                return;
            
            _hasBanners = value;
            RaisePropertyChanged();
        }
    }

    public bool IsFilteringAvailable
    {
        get => _isFilteringAvailable;
        set
        {
            if (_isFilteringAvailable == value)
                return;

            _isFilteringAvailable = value;
            RaisePropertyChanged();
        }
    }

    public string FiltersBadgeText
    {
        get => _filtersBadgeText;
        set
        {
            if (string.Equals(_filtersBadgeText, value, StringComparison.Ordinal))
                return;

            _filtersBadgeText = value;
            RaisePropertyChanged();
        }
    }
        
    /// <summary>
    /// Both analytics names come from the parameter title, e.g. title "Milk" gives "Catalog_Milk".
    /// </summary>
    string IYandexMetricaScreenViewModel.ScreenNameForBaseEvents => $"Catalog_{_parameter.Title}";
    string IYandexMetricaScreenViewModel.ScreenName => $"Catalog_{_parameter.Title}";
        
    /// <summary>
    /// Stores dependencies and sets state that does not need network calls; all loading waits for
    /// Start.
    /// </summary>
    public ProductsViewModel(
        ProductsViewModel.Parameter parameter,
        IProductsManager productManager,
        IProductsRepository productsRepository,
        DefaultErrorTranslator errorTranslator,
        IEcomContext ecomContext,
        ILogService logService,
        ICategoryRepository categoryRepository,
        Func<Product, ICollection<IDisposable>, ProductItemViewModel> viewModelFactory,
        ICurrentStoreSelectDialog currentStoreSelectDialog,
        RecommendationsViewModel recommendations,
        IDataBroker dataBroker,
        IUserContext userContext,
        IAdminContext adminContext)
    {
        _parameter = parameter;
        _productsManager = productManager;
        _productsRepository = productsRepository;
        _errorTranslator = errorTranslator;
        _ecomContext = ecomContext;
        _categoryRepository = categoryRepository;
        _viewModelFactory = viewModelFactory;
        _logService = logService;
        _currentStoreSelectDialog = currentStoreSelectDialog;
        _dataBroker = dataBroker;
        _userContext = userContext;
        _adminContext = adminContext;

        // Recommendations are bound to CloseDisposable, so they live until the screen closes, not
        // just until it pauses.
        Recommendations = recommendations.Setup(CloseDisposable, this);
        _selectedSort = _parameter.ProductsToLoadType == ProductsToLoad.ByCashbackAvailable
            ? new ProductSortType { Field = "cashbackValue", Direction = "desc" }
            : null;

        // Each sort pushed through OnSortSelected becomes the selected sort and reloads products;
        // the subscription lasts until close.
        _onSortSelected.PerformDebouncingTask(
                async order =>
                {
                    _selectedSort = order;
                    await ReloadProducts();
                })
            .Subscribe()
            .AddTo(CloseDisposable);

        // Initial value only; LoadFilters later sets it from the actual category data, including
        // for category lists.
        IsFilteringAvailable = _parameter.ProductsToLoadType is ProductsToLoad.ByBrand
            or ProductsToLoad.ByPromoOnly
            or ProductsToLoad.ByCashbackAvailable;
        Title = _parameter.Title;
    }

    /// <summary>
    /// Loads data, then replaces the preset sort with the matching server instance so the sort
    /// screen can recognise it.
    /// </summary>
    public override async Task Start()
    {
        await base.Start();

        await LoadAll();

        if (_selectedSort != null && _sortTypes != null)
        {
            // Matches on Field alone, so a preset cashbackValue/desc takes the first server entry
            // with field cashbackValue whatever its direction; with no match the preset stays.
            _selectedSort = _sortTypes.FirstOrDefault(s => s.Field == _selectedSort.Field) ?? _selectedSort;
        }

        if (_parameter.ProductsToLoadType is ProductsToLoad.ByCategory)
        {
            if(_parameter.Id != null)
                AppAnalytics.Ecom.ViewCategory(_parameter.Id!.Value);
        }

        if (_parameter.ProductsToLoadType is ProductsToLoad.ByCategory && !string.IsNullOrWhiteSpace(_recommendationsCategoryPath))
            AppAnalytics.Ecom.ViewCategoryByPath(_recommendationsCategoryPath);

        // Only records the change; the reload happens in OnResumed, since this subscription also
        // fires while paused.
        _ecomContext.OnPropertyChanges(x => x.ActiveStore)
            .Subscribe(_ => _activeStoreWasChanged = true)
            .AddTo(CloseDisposable);
    }

    /// <summary>
    /// Subscriptions made here go on PauseDisposable, so they are dropped on pause and recreated on
    /// each resume.
    /// </summary>
    public override async Task OnResumed()
    {
        await base.OnResumed();

        _logService.LogInfo(nameof(ProductsViewModel), "Открыт список товаров", LogType.UserAction, SystemType.MobileApp);

        if (_firebaseScreenName != null)
        {
            AppAnalytics.Firebase.Screen("Item_list", _firebaseScreenName);
        }

        // A store change during the pause is caught up with one full reload before new
        // subscriptions are made.
        if (_activeStoreWasChanged)
        {
            _activeStoreWasChanged = false;
            await LoadAll();
        }

        // Bursts of load-more signals are debounced so one page fetch runs for a burst.
        _loadMore
            .Debounce(500)
            .PerformDebouncingTask(async _ => await LoadNextPageCommand())
            .Subscribe()
            .AddTo(PauseDisposable);

        // While resumed, a store change reloads at once; clearing the flag keeps the next resume
        // from reloading a second time.
        _ecomContext.OnPropertyChanges(x => x.ActiveStore)
            .PerformTask(async _ =>
            {
                _activeStoreWasChanged = false;
                await LoadAll();
            })
            .Subscribe()
            .AddTo(PauseDisposable);
    }

    /// <summary>
    /// Only queues a signal; with no subscriber (screen paused) the signal is dropped.
    /// </summary>
    public void LoadNextPage()
    {
        _loadMore.OnNext(Unit.Default);
    }

    /// <summary>
    /// Opens the sort screen with the current or default sort and the available types, and reloads
    /// only if a sort was chosen.
    /// </summary>
    public async Task OpenSort()
    {
        var productSortParameter = new ProductsOrderViewModel.Parameter(GetSelectedSortOrDefault(), _sortTypes);
        OpenSortCommand.Trigger(_dataBroker.Push(productSortParameter));

        var orderDesc = await productSortParameter.WaitForResultAsync();
        if (orderDesc.IsSuccess)
        {
            _selectedSort = orderDesc.Value;
            await ReloadProducts();
        }
    }

    /// <summary>
    /// Opens the filter screen, and on a result stores the codes, updates the badge and option
    /// flags, then reloads. Example: codes ["a","b"] show badge "2" when filtering is available.
    /// </summary>
    public async Task OpenFiltersAsync()
    {
        var productFilterParameter = new ProductsFilterViewModel.Parameter(_parameter.ProductsToLoadType, _parameter.Code, FilterOptions);
        OpenFiltersCommand.Trigger(_dataBroker.Push(productFilterParameter));

        var result = await productFilterParameter.WaitForResultAsync();
        if (result.HasValue)
        {
            _selectedCategoryCodes = result.Value;
            IsFiltersButtonBadgeVisible = IsFilteringAvailable && _selectedCategoryCodes.Count > 0;
            FiltersBadgeText = _selectedCategoryCodes.Count.ToString();
            FilterOptions.ForEach(x => x.Selected = _selectedCategoryCodes.Contains(x.Code));
            await ReloadProducts();
        }
    }

    /// <summary>
    /// Starts a full reload without awaiting it.
    /// </summary>
    public void Retry()
    {
        LoadAll().SafeFireAndForget();
    }

    public void NavigateToDetails(ProductItemViewModel itemViewModel)
    {
        _logService.LogInfo(nameof(ProductsViewModel), "Запрошен переход на экран товара", LogType.UserAction, SystemType.MobileApp);

        NavigateToProductDetailsCommand.Trigger(
            new ProductDetailsViewModel.Parameter(itemViewModel.Code));
    }

    /// <summary>
    /// Reports only newly visible items. Example: with -1 stored, index 9 reports 0..9 and stores
    /// 9; then 14 reports 10..14; then 12 is ignored. LoadProducts resets the window.
    /// </summary>
    public void OnViewItem(int lastItemIndex)
    {
        if (lastItemIndex >= 0 && lastItemIndex < this.Products.Count && lastItemIndex > _lastVisibleItem)
        {
            var firstItemIndex = _lastVisibleItem == -1 ? 0 : _lastVisibleItem + 1;

            AppAnalytics.Firebase.ViewProductList(this.Products, firstItemIndex, lastItemIndex);

            _lastVisibleItem = lastItemIndex;
        }
    }

    public void OnSortSelected(ProductSortType sort)
    {
        _onSortSelected.OnNext(sort);
    }

    /// <summary>
    /// Banners without a promotion link do nothing.
    /// </summary>
    public void OnBannerClicked(SalesAndNewsItemViewModel banner)
    {
        if (banner.PromotionLink is not null)
            OpenBannerRulesCommand.Trigger(new WebViewModel.Parameter { Url = banner.PromotionLink });
    }

    /// <summary>
    /// Recomputes badge visibility and text from the stored _selectedCategoryCodes.
    /// </summary>
    public void OnFiltersSelected(List<string> filters)
    {
        IsFiltersButtonBadgeVisible = IsFilteringAvailable && _selectedCategoryCodes.Count > 0;
        FiltersBadgeText = _selectedCategoryCodes.Count.ToString();
    }

    /// <summary>
    /// Parent category info must come first because LoadRecommendations needs the path it builds.
    /// Only LoadProducts can leave Error or Empty; failures of sort types, filters or banners do
    /// not change State.
    /// </summary>
    private async Task LoadAll()
    {
        State = VisualState.InProgress;

        await LoadParentCategoryInfo();

        if (_parameter.ProductsToLoadType == ProductsToLoad.ByCategory)
            await LoadRecommendations();

        await Task.WhenAll(LoadProducts(), GetSortTypes(), LoadFilters(), LoadPromotions());

        await Task.Delay(300);

        // After GetSortTypes the list is never null, so the button shows whenever at least one
        // sort type exists.
        IsSortButtonVisible = _sortTypes.IsNotNullOrEmpty();

        if (State is not VisualState.Error and not VisualState.Empty)
            State = VisualState.Default;
    }

    /// <summary>
    /// Asks for best sellers in the current category for the active store; does nothing without a
    /// category path.
    /// </summary>
    private async Task LoadRecommendations()
    {
        if (string.IsNullOrWhiteSpace(_recommendationsCategoryPath))
            return;

        var builder = new RecommendationBuilder();

        var request = builder
            .AddPopularInCategoryByPath(
                "Хиты продаж из категории",
                "product_list",
                _ecomContext.ActiveStore.Id.ToString(),
                new[] { _recommendationsCategoryPath })
            .Build();

        await Recommendations.Load(request);
    }

    /// <summary>
    /// Refetches products only; filters, sort types and banners stay as loaded.
    /// </summary>
    private async Task ReloadProducts()
    {
        State = VisualState.InProgress;

        await LoadProducts();

        OnItemsResetCommand.Trigger();

        if (State is not VisualState.Error and not VisualState.Empty)
            State = VisualState.Default;
    }

    /// <summary>
    /// Resets paging and the analytics window and clears the list before fetching, so on error or
    /// an empty result the list stays empty.
    /// </summary>
    private async Task LoadProducts()
    {
        nextPageCount = 0;
        _lastVisibleItem = -1;
        _loadedAll = false;

        Products.Clear();

        var products = await Load(0);

        if (products.IsFailure)
        {
            (ErrorTitle, ErrorMessage) = _errorTranslator.Translate(products.Error);
            State = VisualState.Error;
            return;
        }

        _logService.LogInfo("Products for Adults",
            $"Получили новый набор товаров с IsAdult={products.Value.IsAdult}",
            LogType.ApiRequest, SystemType.ECom);
        // If the page holds adult items and the user declines, the first page is fetched again
        // without adult products.
        if (_isAdult && !await CheckAgeGate(products.Value.IsAdult))
        {
            _isAdult = false;
            products = await Load(0);
        }

        if (products.IsFailure)
        {
            (ErrorTitle, ErrorMessage) = _errorTranslator.Translate(products.Error);
            State = VisualState.Error;
            return;
        }

        // No items sets Empty, which LoadAll and ReloadProducts keep instead of switching to
        // Default.
        if (products.Value.Items.Count == 0)
        {
            State = VisualState.Empty;
            return;
        }

        if (_parameter.ProductsToLoadType is ProductsToLoad.ByCategory && _parameter.Id.HasValue)
        {
            AppAnalytics.Ecom.ViewCategoryListing(
                categoryId: _parameter.Id.Value,
                page: 1,
                products: products.Value.Items,
                breadcrumbs: _parameter.Breadcrumbs);
        }

        // Each item gets a view model tied to CloseDisposable and the screen's breadcrumbs.
        Products.ReplaceRange(products.Value.Items.Select(x =>
        {
            var model = _viewModelFactory(x, CloseDisposable);
            model.Breadcrumbs = Breadcrumbs;
            return model;
        }));
    }

    /// <summary>
    /// For categories, walks the first child at each level from the top category, appending names
    /// until the requested code is reached. Example: Food → Dairy → Milk with Milk's code gives
    /// "Food_Dairy_Milk" and path "Food/Dairy/Milk". An underscore is added only when the category
    /// has children.
    /// </summary>
    private async Task LoadParentCategoryInfo()
    {
        if (_parameter.ProductsToLoadType == ProductsToLoad.ByCategory)
        {
            var (_, isFailure, topCategories, error) = await _categoryRepository.GetCategoriesTree(_parameter.Code);
            if (!isFailure)
            {
                var topCategory = topCategories.First();
                var firebaseScreenNameBuilder = new System.Text.StringBuilder();
                for (Category category = topCategory; category != null;)
                {
                    firebaseScreenNameBuilder.Append(category.Name);

                    if (category.Code == _parameter.Code)
                        break;

                    if(category.HasChildCategories)
                        firebaseScreenNameBuilder.Append("_");
                    
                    category = category.Items?.FirstOrDefault();
                }

                _firebaseScreenName = firebaseScreenNameBuilder.ToString();
                _recommendationsCategoryPath = _firebaseScreenName.Replace('_', '/');

                AppAnalytics.Firebase.Screen("Item_list", _firebaseScreenName);
            }
        }
        else if (_parameter.ProductsToLoadType == ProductsToLoad.ByBrand)
        {
            var brandName = _parameter.Title;
            if (!string.IsNullOrWhiteSpace(brandName))
            {
                _firebaseScreenName = "Item_list_" + brandName;
                AppAnalytics.Firebase.Screen("Item_list", _firebaseScreenName);
            }
        }
    }

    /// <summary>
    /// Fetches the categories offered as filters for the list type; any failure leaves result null,
    /// which turns filtering off.
    /// </summary>
    private async Task LoadFilters()
    {
        List<Category> result = null;
        switch (_parameter.ProductsToLoadType)
        {
            case ProductsToLoad.ByCategory:
                // If the direct subcategory lookup fails, the second-level lookup is tried before
                // giving up.
                var categoriesResult = await _categoryRepository.GetSubCategories(_parameter.Code);
                if (categoriesResult.IsFailure)
                {
                    categoriesResult = await _categoryRepository.GetSubCategoriesSecondLevel(_parameter.Code, true);
                    if (categoriesResult.IsFailure)
                    {
                        IsFilteringAvailable = false;
                        return;
                    }

                    _isSecondLevelCategory = true;
                }

                IsFilteringAvailable = true;
                result = categoriesResult.Value;
                break;
            case ProductsToLoad.ByBrand:
                var brandResult = await _categoryRepository.Brand(_parameter.Code);
                if (brandResult.IsFailure)
                {
                    _ = brandResult.Error;
                }
                else
                {
                    result = brandResult.Value.Categories;
                }

                break;
            case ProductsToLoad.ByPromoOnly:
                var promoResult = await _categoryRepository.TopCategories(true, true);
                if (promoResult.IsFailure)
                {
                    _ = promoResult.Error;
                }
                else
                {
                    result = promoResult.Value;
                }

                break;
            case ProductsToLoad.ByCashbackAvailable:
                var cashbackResult = await _categoryRepository.TopCategories(cashbackOnly: true);
                if (cashbackResult.IsFailure)
                {
                    _ = cashbackResult.Error;
                }
                else
                {
                    result = cashbackResult.Value;
                }

                break;
            default:
                var defaultResult = await _categoryRepository.TopCategories();
                if (defaultResult.IsFailure)
                {
                    _ = defaultResult.Error;
                }
                else
                {
                    result = defaultResult.Value;
                }

                break;
        }

        // Options are rebuilt from scratch, keeping the selection from _selectedCategoryCodes.
        if (result != null)
        {
            FilterOptions.Clear();
            List<Category> categories;
            if (_isSecondLevelCategory)
            {
                // Searches the tree recursively for the category with the parameter code and
                // offers its children.
                var firstSubCategory = result.FirstOrDefaultRecursive(categiry => categiry.Code == _parameter.Code,
                    x => x.Items);
                categories = firstSubCategory?.Items;
            }
            else
            {
                categories = result;
            }
            
            if (categories is not null)
            {
                foreach (var category in categories)
                {
                    FilterOptions.Add(new ProductsFilterItemViewModel(category.Name,
                        _selectedCategoryCodes.Contains(category.Code), category.ProductsCount, category.Code));
                }
            }

            // One option or none turns filtering off.
            if (FilterOptions.Count < 2)
            {
                IsFilteringAvailable = false;
            }
        }
        else
        {
            IsFilteringAvailable = false;
        }
    }

    /// <summary>
    /// Example: after the first page (offset 0) the first call sets nextPageCount to 1 and fetches
    /// offset 25; on failure it goes back to 0, so the next call tries 25 again.
    /// </summary>
    private async Task LoadNextPageCommand()
    {
        if (_loadedAll)
            return;

        nextPageCount++;
        var offset = nextPageCount * ItemsPerPage;

        var products = await Load(offset);
        if (products.IsSuccess)
        {
            _logService.LogInfo("Products for Adults",
                $"Получили новый набор товаров с IsAdult={products.Value.IsAdult}",
                LogType.ApiRequest, SystemType.ECom);
            // The age gate is checked on later pages too, since adult items may appear only there.
            if (_isAdult && !await CheckAgeGate(products.Value.IsAdult))
            {
                _isAdult = false;
                products = await Load(offset);
            }

            if (products.IsSuccess)
            {
                var addedItems = products.Value.Items;
                if (addedItems.Count > 0)
                {
                    if (_parameter.ProductsToLoadType == ProductsToLoad.ByCategory && _parameter.Id.HasValue)
                    {
                        // Page numbers for analytics start at 1, so offset 25 is page 2.
                        AppAnalytics.Ecom.ViewCategoryListing(
                            categoryId: _parameter.Id.Value,
                            page: nextPageCount + 1,
                            products: addedItems,
                            breadcrumbs: _parameter.Breadcrumbs);
                    }

                    Products.InsertRange(Products.Count,
                        addedItems.Select(x =>
                        {
                            var model = _viewModelFactory(x, CloseDisposable);
                            model.Breadcrumbs = Breadcrumbs;
                            return model;
                        }));
                }
                else
                {
                    // An empty page marks the end of the list.
                    _loadedAll = true;
                }
            }
        }

        // Also covers a failed refetch after the age gate was declined.
        if (products.IsFailure)
            nextPageCount--;
    }

    /// <summary>
    /// Dispatches to the manager method for the list type with the shared sort, filter and adult
    /// settings. Argument order differs between these methods, so keep it when editing; unknown
    /// types fail with UnknownError, which LoadProducts shows as an error.
    /// </summary>
    private async Task<Result<ProductResult, DomainError>> Load(int offset)
    {
        switch (_parameter.ProductsToLoadType)
        {
            case ProductsToLoad.ByCategory:
                return await _productsManager.GetProductsByCategoryAsync(
                    _parameter.Code, offset, _selectedSort, _isAdult, _selectedCategoryCodes, ItemsPerPage);

            case ProductsToLoad.ByBrand:
                return await _productsManager.GetProductsByBrandAsync(
                    _parameter.Code, offset, _selectedSort, _selectedCategoryCodes, _isAdult, ItemsPerPage);

            case ProductsToLoad.ByPromoOnly:
                return await _productsManager.GetProductsSuperPricesAsync(
                    offset, _selectedSort, _selectedCategoryCodes, _isAdult, ItemsPerPage);

            case ProductsToLoad.ByCashbackAvailable:
                return await _productsManager.GetProductsByCashbackAvailableAsync(
                    offset, _selectedSort, _selectedCategoryCodes, _isAdult, ItemsPerPage);

            default:
                return Result.Failure<ProductResult, DomainError>(new UnknownError());
        }
    }

    /// <summary>
    /// Returns whether adult products may stay in the list. Once asked, only a stored Yes passes;
    /// not yet asked, the dialog is shown only if adult items are present and no Yes is stored, and
    /// Cancel or No fail; all other cases pass.
    /// </summary>
    private async Task<bool> CheckAgeGate(bool hasAdultProducts)
    {
        _logService.LogInfo("Products for Adults",
            $"Проверка на 18+ _ageWasRequested={_ageWasRequested} _ecomContext.AgeGateAgreement={_ecomContext.AgeGateAgreement.ToString()}",
            LogType.ApiRequest, SystemType.ECom);
        if (_ageWasRequested)
        {
            return _ecomContext.AgeGateAgreement == AgreeState.Yes;
        }

        if (_ecomContext.AgeGateAgreement != AgreeState.Yes && hasAdultProducts)
        {
            _ageWasRequested = true;

            var agreeState = await _currentStoreSelectDialog.ShowAgeGateDialogAsync();
            if (agreeState is AgreeState.Cancel or AgreeState.No)
                return false;
        }

        return true;
    }

    /// <summary>
    /// On failure a single default sort keeps the sort screen usable.
    /// </summary>
    private async Task GetSortTypes()
    {
        var result = await _productsRepository.GetSortTypes();

        _sortTypes = result.IsSuccess
            ? result.Value.Items
            : new List<ProductSortType> { ProductSortTypes.DefaultSort };
    }

    /// <summary>
    /// Keeps banners for this code that are placed in category/subcategory or brand positions. On
    /// failure the banner flag turns off, but the previous list is not cleared.
    /// </summary>
    private async Task LoadPromotions()
    {
        var response = await _adminContext.GetPromotions();
        if (response.IsFailure)
        {
            HasBanners = false;
            return;
        }

        SalesBannerList.ReplaceRange(response.Value
            .Where(b => (b.CategoryCode == _parameter.Code) &&
                  (b.Positions.Contains(Position.CategorySubcategory) || b.Positions.Contains(Position.Brands)))
            .Select(b => new SalesAndNewsItemViewModel(b)));
        HasBanners = SalesBannerList.Count > 0;
    }

    /// <summary>
    /// With no sort chosen and a default given, returns the server type matching both field and
    /// direction, or null if none does; otherwise the chosen sort.
    /// </summary>
    private Lanmerio.Common.Ecom.ProducModels.ProductSortType GetSelectedSortOrDefault()
    {
        if (_selectedSort is null && _parameter.DefaultSortSelection is not null)
        {
            var defaultSort = _parameter.DefaultSortSelection;
            return _sortTypes.FirstOrDefault(sortType =>
                sortType.Direction == defaultSort.Direction && sortType.Field == defaultSort.Field);
        }

        return _selectedSort;
    }

    /// <summary>
    /// Navigation parameter for this screen; the parameterless constructor is marked for
    /// Newtonsoft.Json deserialization.
    /// </summary>
    public class Parameter
    {
        public long? Id { get; set; }
        public string Title { get; set; }
        public string Code { get; set; }

        public ProductsToLoad ProductsToLoadType { get; set; }
        public ProductSortSelection DefaultSortSelection { get; set; }
        public List<string> Breadcrumbs { get; set; }

        [Newtonsoft.Json.JsonConstructor]
        public Parameter() { }

        public Parameter(string title, string code, ProductsToLoad productsToLoadType, long? id = null, ProductSortSelection sortSelection = null)
        {
            Id = id;
            Title = title;
            Code = code;

            ProductsToLoadType = productsToLoadType;
            DefaultSortSelection = sortSelection;
        }

        /// <summary>
        /// Opens the list of the given product's brand, titled with the brand name.
        /// </summary>
        public Parameter(Product product)
            : this(product.Brand.Name, product.Brand.Code, ProductsToLoad.ByBrand)
        {
        }
    }

    private UICommand<WebViewModel.Parameter> _openBannerRulesCommand = new();
    private VisualState _state = VisualState.Default;
    private string _errorTitle = string.Empty;
    private string _errorMessage = string.Empty;
    private string _title;
    private bool _isSortButtonVisible;
    private bool _isFiltersButtonBadgeVisible;
    private bool _isFilteringAvailable;
    /// <summary>
    /// Starts at "0" so the badge text is never empty before filters are chosen.
    /// </summary>
    private string _filtersBadgeText = "0";
    private bool _hasBanners;
    private ObservableRangeCollection<SalesAndNewsItemViewModel> _salesBannerList
        = new();

}
