/*
 * Shows a paged list of products for a catalogue category, or for a brand within a category, with
 * sort, filters, promotional banners and, for categories, recommendations. Start and store changes
 * run LoadAll, which first builds the category path used for analytics screen names and
 * recommendations, then loads the first page, the sort types and the banners together. Scrolling
 * calls LoadNextPage, which feeds a subject that OnResumed debounces into LoadNextPageCommand;
 * each call appends a page of 25 until an empty page arrives. The sort and filter screens are
 * opened through the data broker and awaited, and a result reloads the list from offset zero. A
 * load may show an age-gate dialog once, and if the user declines, _isAdult turns false and the
 * same page is requested again.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Subjects;
using System.Text;
using System.Web;
using AsyncAwaitBestPractices;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.Filters;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels.Filters;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Managers.Dialogs;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Recommendations;
using Lanmerio.Common.Recommendations.ViewModels;
using CSharpFunctionalExtensions;
using JetBrains.Annotations;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.Ecom.Products.ViewModels;

public sealed class CatalogProductsViewModel
    : ScreenViewModel<CatalogProductsViewModel.Parameter>, IYandexMetricaScreenViewModel
{
    /// <summary>
    /// Page size for every request and the step between offsets: page n starts at n * 25, so the
    /// third page (nextPageCount 2) starts at offset 50.
    /// </summary>
    private const int ItemsPerPage = 25;

    /// <summary>
    /// Arguments that decide what the screen loads: Code is the category code sent with every
    /// products and filters request and matched against banners, and ProductsToLoadType selects the
    /// branch taken in Load.
    /// </summary>
    public sealed class Parameter : BrokeredParameter
    {
        #region Properties

        public long? Id { get; }
        public string Title { get; }
        public string Code { get; }
        public BrandDto Brand { get; }
        public ProductsToLoad ProductsToLoadType { get; }
        public ProductSortSelection? DefaultSortSelection { get; }
        /// <summary>
        /// Set only by the Category constructor and null otherwise; it is read through the private
        /// Breadcrumbs property, which substitutes an empty list.
        /// </summary>
        public List<string> Breadcrumbs { get; }

        #endregion

        #region Construct

        public Parameter(string title, string code, ProductsToLoad productsToLoadType, long? id = null,
            ProductSortSelection sortSelection = null)
        {
            Id = id;
            Title = title;
            Code = code;
            ProductsToLoadType = productsToLoadType;
            // Consulted only by GetSelectedSortType, and only while the user has not chosen a sort
            // in the sort screen.
            DefaultSortSelection = sortSelection;
        }

        /// <summary>
        /// Opens a brand listing for the product's deepest category: title and code come from the
        /// last entry of CategoryCodes, which must not be empty because Last throws on an empty
        /// sequence.
        /// </summary>
        public Parameter(Product product)
            : this(
                title: product.CategoryCodes.Last().Name,
                code: product.CategoryCodes.Last().Code,
                productsToLoadType: ProductsToLoad.ByBrand
            )
        {
            Brand = product.Brand;
        }

        /// <summary>
        /// Opens the products of a catalogue category, with the names of the categories leading
        /// to it as breadcrumbs.
        /// </summary>
        public Parameter(Category category, List<string> breadcrumbs = null)
            : this(category.Name, category.Code, ProductsToLoad.ByCategory, category.Id,
                category.DefaultSortMap?.GetValueOrDefault(category.CategoryLevel))
        {
            Breadcrumbs = breadcrumbs;
        }

        #endregion
    }

    private readonly IProductsManager _productsManager;
    private readonly IProductsRepository _productsRepository;
    private readonly DefaultErrorTranslator _errorTranslator;
    private readonly IEcomContext _ecomContext;
    private readonly ILogService _logService;
    private readonly ICategoryRepository _categoryRepository;
    private readonly ICurrentStoreSelectDialog _currentStoreSelectDialog;
    private readonly IDataBroker _dataBroker;
    private readonly IUserContext _userContext;
    private readonly IAdminContext _adminContext;
    /// <summary>
    /// Builds the item view model for each product. Every call in this file passes CloseDisposable
    /// as the second argument.
    /// </summary>
    private readonly Func<Product, ICollection<IDisposable>, ProductItemViewModel> _viewModelFactory;

    /// <summary>
    /// Becomes true the first time the age-gate dialog is shown. From then on CheckAgeGate answers
    /// from the stored agreement and does not ask again.
    /// </summary>
    private bool _ageWasRequested;

    public UICommand<ProductDetailsViewModel.Parameter> NavigateToProductDetailsCommand { get; } = new();
    public UICommand<ProductReviewsViewModel.Parameter> OpenReviewsCommand { get; } = new();
    public UICommand OnItemsResetCommand { get; } = new();
    public UICommand NavigateBackCommand { get; } = new();
    public UICommand SortCommand { get; } = new();
    public UICommand FiltersCommand { get; } = new();
    public UICommand<BrokerToken> OpenSortCommand { get; } = new();
    public UICommand<BrokerToken> OpenFiltersCommand { get; } = new();

    public UICommand<WebViewModel.Parameter> OpenBannerRulesCommand
    {
        get;
        private set => SetProperty(ref field, value);
    } = new();

    /// <summary>
    /// Bound item list. LoadProducts replaces it with page zero and LoadNextPageCommand appends
    /// later pages at the end, so indexes passed to OnViewItem keep counting across pages.
    /// </summary>
    public ObservableRangeCollection<ProductItemViewModel> Products { get; } = new();
    public UICommand<ProductItemViewModel> ShowQtyDialogCommand { get; } = new();

    public string SearchPlaceholder => "Поиск товаров";

    public RecommendationsViewModel Recommendations { get; }

    public ObservableRangeCollection<SalesAndNewsItemViewModel> SalesBannerList
    {
        get;
        private set => SetProperty(ref field, value);
    } = new();

    public string Title { get; }

    /// <summary>
    /// Starts as Argument.Brand and is cleared whenever ProductFilterResult changes. The badge flag
    /// is raised because a brand counts as an active filter.
    /// </summary>
    public BrandDto Brand
    {
        get;
        private set
        {
            if (SetProperty(ref field, value))
            {
                RaisePropertyChanged(nameof(IsFiltersButtonBadgeVisible));
            }
        }
    }

    public int TotalCount
    {
        get;
        private set
        {
            if (!SetProperty(ref field, value))
            {
                return;
            }

            RaisePropertyChanged(nameof(CountVisible));
        }
    }

    public bool CountVisible => TotalCount > 0;

    public bool HasBanners
    {
        get;
        set => SetProperty(ref field, value);
    }

    /// <summary>
    /// The sort button, filter availability and badge all depend on State, so the setter raises all
    /// three whenever State changes.
    /// </summary>
    public VisualState State
    {
        get;
        private set
        {
            if (!SetProperty(ref field, value))
            {
                return;
            }

            RaisePropertyChanged(nameof(IsSortButtonVisible));
            RaisePropertyChanged(nameof(IsFilteringAvailable));
            RaisePropertyChanged(nameof(IsFiltersButtonBadgeVisible));
        }
    } = VisualState.Default;

    [UsedImplicitly]
    public string ErrorTitle
    {
        get;
        set => SetProperty(ref field, value);
    } = string.Empty;

    [UsedImplicitly]
    public string ErrorMessage
    {
        get;
        set => SetProperty(ref field, value);
    } = string.Empty;

    public bool IsAuthorized => _userContext.Authorized;
    /// <summary>
    /// Starts true, so the first requests include adult products. Once the age gate fails it stays
    /// false, and the products and filter requests exclude them.
    /// </summary>
    private bool _isAdult = true;

    public bool IsSortButtonVisible => State == VisualState.Default && SortTypes.IsNotNullOrEmpty();

    /// <summary>
    /// The badge shows while filtering is available and either a filter is selected or the brand
    /// from the argument still applies.
    /// </summary>
    public bool IsFiltersButtonBadgeVisible =>
        IsFilteringAvailable && (ProductFilterResult?.IsFiltersSelected == true || Brand != null);

    public bool IsFilteringAvailable => State == VisualState.Default;

    private ProductFilterResult ProductFilterResult
    {
        get;
        set
        {
            if (!SetProperty(ref field, value))
            {
                return;
            }

            RaisePropertyChanged(nameof(IsFiltersButtonBadgeVisible));
            // A new filter result drops the brand passed in. Later Load calls for a brand listing
            // then fall through to LoadProductsByCategory, and GetFiltersAsync no longer adds a
            // brand entry.
            Brand = null;
        }
    }

    /// <summary>
    /// Null until GetSortTypes finishes, which keeps the sort button hidden during the first load.
    /// </summary>
    private List<ProductSortType> SortTypes
    {
        get;
        set
        {
            if (!SetProperty(ref field, value))
            {
                return;
            }

            RaisePropertyChanged(nameof(IsSortButtonVisible));
        }
    }

    private List<string> Breadcrumbs => Argument.Breadcrumbs ?? new List<string>();

    string IYandexMetricaScreenViewModel.ScreenNameForBaseEvents => "Catalog_" + Title;
    string IYandexMetricaScreenViewModel.ScreenName => "Catalog_" + Title;

    /// <summary>
    /// Each LoadNextPage call pushes a unit here. The pipeline built in OnResumed applies
    /// Debounce(500), so a burst of scroll calls results in a single page request.
    /// </summary>
    private readonly Subject<Unit> _loadMore = new();
    /// <summary>
    /// Index of the last item already reported to analytics; -1 means nothing has been reported
    /// since the last reset in LoadProducts.
    /// </summary>
    private int _lastVisibleItem = -1;

    /// <summary>
    /// Zero-based index of the last page requested. LoadProducts resets it to 0, and
    /// LoadNextPageCommand advances it by one per request.
    /// </summary>
    private int nextPageCount;
    private bool _loadedAll;
    /// <summary>
    /// Set by the Start subscription when the active store changes; OnResumed reloads everything
    /// once if it is set and clears it.
    /// </summary>
    private bool _activeStoreWasChanged;
    /// <summary>
    /// Null until the user picks a sort, and passed as is to every products request.
    /// </summary>
    private ProductSortType _selectedSort;
    /// <summary>
    /// Built by LoadParentCategoryInfo and sent again as the screen name on every resume.
    /// </summary>
    private string _firebaseScreenName;
    /// <summary>
    /// The same category names as the screen name, with underscores turned into slashes;
    /// recommendations and category analytics need it to be non-blank.
    /// </summary>
    private string _recommendationsCategoryPath;
    /// <summary>
    /// Filter usages returned by the filter screen and handed back to it the next time it opens.
    /// </summary>
    private IEnumerable<BaseProductFilterItemViewModel.Usage> _usages;


    public CatalogProductsViewModel(BrokerToken brokerToken,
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
        IAdminContext adminContext) : base(brokerToken)
    {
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
        Recommendations = recommendations.Setup(CloseDisposable, this);

        // Title is fixed for the screen's lifetime, while Brand can later be cleared by a filter
        // change.
        Title = Argument.Title;
        Brand = Argument.Brand;
    }

    #region Implementation of ViewModel

    public override async Task Start()
    {
        await base.Start();

        // LoadAll runs before the commands are wired and before the analytics calls below. The
        // second call depends on _recommendationsCategoryPath, which LoadAll fills.
        await LoadAll();

        SortCommand
            .PerformDebouncingTask(OpenSort)
            .Subscribe()
            .AddTo(CloseDisposable);

        FiltersCommand
            .PerformDebouncingTask(OpenFiltersAsync)
            .Subscribe()
            .AddTo(CloseDisposable);

        if (Argument.ProductsToLoadType == ProductsToLoad.ByCategory &&
            Argument.Id.HasValue)
        {
            AppAnalytics.Ecom.ViewCategory(Argument.Id.Value);
        }

        if (Argument.ProductsToLoadType == ProductsToLoad.ByCategory &&
            !string.IsNullOrWhiteSpace(_recommendationsCategoryPath))
        {
            AppAnalytics.Ecom.ViewCategoryByPath(_recommendationsCategoryPath);
        }

        // This subscription is added to CloseDisposable, so it also records store changes made
        // while the screen is paused; OnResumed acts on the flag.
        _ecomContext
            .OnPropertyChanges(x => x.ActiveStore)
            .Subscribe(_ => { _activeStoreWasChanged = true; })
            .AddTo(CloseDisposable);
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();

        _logService.LogInfo("CatalogProductsViewModel", "Открыт список товаров",
            LogType.UserAction, SystemType.MobileApp);

        if (_firebaseScreenName is not null)
        {
            AppAnalytics.Firebase.Screen("Item_list", _firebaseScreenName);
        }

        // Reloads after a store change made while the screen was not resumed.
        if (_activeStoreWasChanged)
        {
            _activeStoreWasChanged = false;

            await LoadAll();
        }

        // The paging pipeline is added to PauseDisposable and rebuilt on each resume.
        _loadMore
            .Debounce(500)
            .PerformDebouncingTask(_ => LoadNextPageCommand())
            .Subscribe()
            .AddTo(PauseDisposable);


        // While the screen is resumed, a store change reloads at once and clears the flag the
        // Start subscription sets, so the change is not reloaded again on the next resume.
        _ecomContext
            .OnPropertyChanges(x => x.ActiveStore)
            .PerformTask(async _ =>
            {
                _activeStoreWasChanged = false;
                await LoadAll();
            })
            .Subscribe()
            .AddTo(PauseDisposable);
    }

    #endregion

    public void LoadNextPage()
    {
        _loadMore.OnNext(Unit.Default);
    }

    /// <summary>
    /// Pushes the current choice and the available sorts to the broker, opens the sort screen with
    /// the token and waits for its answer. A failed result leaves the current sort and list
    /// unchanged.
    /// </summary>
    public async Task OpenSort()
    {
        var parameter = new ProductsOrderViewModel.Parameter(GetSelectedSortType(), SortTypes);
        OpenSortCommand.Trigger(_dataBroker.Push(parameter));
        var result = await parameter.WaitForResultAsync();
        if (result.IsSuccess)
        {
            _selectedSort = result.Value;
            await ReloadProducts();
        }
    }

    public async Task OpenFiltersAsync()
    {
        // Before the filter screen opens, filter options are fetched again with the current
        // selections. On failure the state becomes Error and the screen does not open.
        var previousFilterResult = ProductFilterResult;
        State = VisualState.InProgress;
        var filtersResult = await GetFiltersAsync(previousFilterResult, _isAdult);

        if (filtersResult.IsFailure)
        {
            State = VisualState.Error;
            return;
        }

        State = VisualState.Default;
        previousFilterResult = filtersResult.Value;
        var parameter = new ProductFiltersViewModel.Parameter(previousFilterResult, _usages,
            Argument.Code);

        OpenFiltersCommand.Trigger(_dataBroker.Push(parameter));
        // A null result means the screen closed without applying anything, so filters, usages and
        // the list stay as they were.
        ProductFiltersViewModel.Result productFiltersResult = await parameter.WaitForResultAsync();
        if (productFiltersResult != null)
        {
            ProductFilterResult = productFiltersResult.Filters;
            _usages = productFiltersResult.Usages;
            await ReloadProducts();
        }
    }

    public void Retry()
    {
        LoadAll().SafeFireAndForget();
    }

    public void NavigateToDetails(ProductItemViewModel itemViewModel)
    {
        _logService.LogInfo("CatalogProductsViewModel", "Запрошен переход на экран товара", LogType.UserAction,
            SystemType.MobileApp);
        NavigateToProductDetailsCommand.Trigger(new ProductDetailsViewModel.Parameter(itemViewModel.Code));
    }

    /// <summary>
    /// Reports only items not yet reported. With _lastVisibleItem 9, a call with 14 reports items
    /// 10 to 14 and stores 14, while a later call with 12 is ignored. Indexes outside Products are
    /// ignored.
    /// </summary>
    public void OnViewItem(int lastItemIndex)
    {
        if (lastItemIndex >= 0 && lastItemIndex < Products.Count && lastItemIndex > _lastVisibleItem)
        {
            var firstVisibleItem = _lastVisibleItem == -1 ? 0 : _lastVisibleItem + 1;
            AppAnalytics.Firebase.ViewProductList(Products, firstVisibleItem, lastItemIndex);
            _lastVisibleItem = lastItemIndex;
        }
    }

    public void OnBannerClicked(SalesAndNewsItemViewModel banner)
    {
        if (string.IsNullOrEmpty(banner.PromotionLink!)) return;

        // Links ending in .pdf go to the system launcher; any other link opens in the in-app web
        // screen.
        if (banner.PromotionLink!.EndsWith(".pdf"))
        {
            Launcher.OpenAsync(banner.PromotionLink!).SafeFireAndForget();
        }
        else
        {
            OpenBannerRulesCommand.Trigger(new WebViewModel.Parameter { Url = banner.PromotionLink! });
        }
    }

    private async Task LoadAll()
    {
        // Category info is awaited first because LoadRecommendations reads the path it builds. The
        // three loads after it run concurrently.
        State = VisualState.InProgress;

        await LoadParentCategoryInfo();

        if (Argument.ProductsToLoadType == ProductsToLoad.ByCategory)
        {
            await LoadRecommendations();
        }

        await Task.WhenAll(
            LoadProducts(),
            GetSortTypes(),
            LoadPromotions()
        );

        // Keeps State at InProgress for another 300 ms after everything has loaded. An Error set
        // by LoadProducts is kept; a banner failure only hides banners.
        await Task.Delay(300);

        if (State != VisualState.Error)
        {
            State = VisualState.Default;
        }
    }

    private Task LoadRecommendations()
    {
        // A blank path, for example after the category tree failed to load or for a brand listing,
        // skips recommendations.
        if (string.IsNullOrWhiteSpace(_recommendationsCategoryPath))
        {
            return Task.CompletedTask;
        }

        var request = new RecommendationBuilder()
            .AddPopularInCategoryByPath(
                "Хиты продаж из категории",
                "product_list",
                _ecomContext.ActiveStore.Id.ToString(),
                new[] { _recommendationsCategoryPath })
            .Build();

        return Recommendations.Load(request);
    }

    private async Task ReloadProducts()
    {
        // Used after a sort or filter change. OnItemsResetCommand fires once the new first page is
        // in place, and also after an error.
        State = VisualState.InProgress;

        await LoadProducts();

        OnItemsResetCommand.Trigger();
        if (State != VisualState.Error)
        {
            State = VisualState.Default;
        }
    }

    private async Task LoadProducts()
    {
        // Resets paging and analytics state before page zero so that later pages and item reports
        // start again from the beginning.
        nextPageCount = 0;
        _lastVisibleItem = -1;
        _loadedAll = false;

        Products.Clear();
        // The filter refresh and page zero run in parallel. Result below does not block, because
        // WhenAll has already completed both tasks.
        var filterTask = LoadFilters();
        Task<Result<ProductResult, DomainError>> productsTask = Load(0);
        await Task.WhenAll(productsTask, filterTask);
        var products = productsTask.Result;

        if (products.IsFailure)
        {
            var (title, message) = _errorTranslator.Translate(products.Error);
            ErrorTitle = title;
            ErrorMessage = message;
            State = VisualState.Error;
            return;
        }

        _logService.LogInfo("Products for Adults",
            $"Получили новый набор товаров с IsAdult={products.Value.IsAdult}",
            LogType.ApiRequest,
            SystemType.ECom);
        // If page zero contains adult products and the user declines, both the filters and page
        // zero are requested again without them. Once _isAdult is false this check is skipped.
        if (_isAdult && !await CheckAgeGate(products.Value.IsAdult))
        {
            _isAdult = false;
            filterTask = LoadFilters();
            productsTask = Load(0);
            await Task.WhenAll(filterTask, productsTask);
            products = productsTask.Result;
        }

        if (products.IsFailure)
        {
            var (title, message) = _errorTranslator.Translate(products.Error);
            ErrorTitle = title;
            ErrorMessage = message;
            State = VisualState.Error;
            return;
        }

        if (Argument.ProductsToLoadType == ProductsToLoad.ByCategory &&
            Argument.Id.HasValue)
        {
            // The first page is reported as page 1; LoadNextPageCommand reports nextPageCount + 1
            // for later pages.
            AppAnalytics.Ecom.ViewCategoryListing(
                Argument.Id.Value,
                1,
                products.Value.Items,
                Argument.Breadcrumbs);
        }

        Products.ReplaceRange(products.Value.Items.Select(x =>
        {
            var model = _viewModelFactory.Invoke(x, CloseDisposable);
            model.Breadcrumbs = Breadcrumbs;
            return model;
        }));
    }

    /// <summary>
    /// Walks from the first root down the first child at each level, appending names until it
    /// reaches the node whose code equals Argument.Code. For A then B, with B matching, the result
    /// is "A_B" and the path "A/B". GetCategoriesTree must return at least one root, because First
    /// throws on an empty sequence.
    /// </summary>
    private async Task LoadParentCategoryInfo()
    {
        if (Argument.ProductsToLoadType == ProductsToLoad.ByCategory)
        {
            var (isSuccess, _, value) = await Task.Run(() =>
                _categoryRepository.GetCategoriesTree(Argument.Code, false));
            if (isSuccess)
            {
                var rootCategories = value;

                var sb = new StringBuilder();
                var currentCategory = rootCategories.First();
                while (currentCategory is not null)
                {
                    sb.Append(currentCategory.Name);

                    if (currentCategory.Code == Argument.Code)
                    {
                        break;
                    }

                    if (currentCategory.HasChildCategories)
                    {
                        sb.Append("_");
                    }

                    // A leaf without the requested code ends the loop when Items is null or empty;
                    // its name was appended without a separator.
                    currentCategory = currentCategory.Items?.FirstOrDefault();
                }

                _firebaseScreenName = sb.ToString();
                // Replace also turns any underscore inside a category name into a slash.
                _recommendationsCategoryPath = _firebaseScreenName.Replace('_', '/');
                AppAnalytics.Firebase.Screen("Item_list", _firebaseScreenName);
            }
        }
        else if (Argument.ProductsToLoadType == ProductsToLoad.ByBrand)
        {
            var brandName = Argument.Title;
            if (!string.IsNullOrWhiteSpace(brandName))
            {
                // Brand listings have no recommendations path, so only the screen name is set, for
                // example Item_list_ followed by the title.
                _firebaseScreenName = $"Item_list_{brandName}";
                AppAnalytics.Firebase.Screen("Item_list", _firebaseScreenName);
            }
        }
    }

    private async Task LoadFilters()
    {
        // Refreshes only when the user has applied filters. A failed refresh keeps the previous
        // result.
        if (ProductFilterResult != null)
        {
            var filterResult = await GetFiltersAsync(ProductFilterResult, _isAdult);

            if (filterResult.IsSuccess)
            {
                ProductFilterResult = filterResult.Value;
            }
        }
    }

    private Task<Result<ProductFilterResult, DomainError>> GetFiltersAsync(ProductFilterResult? fr, bool isAdult)
    {
        // Combines the current selections, is_adult false when adult goods are excluded, and the
        // brand code as a one-element array. The indexer overwrites any brand key that came from
        // the selections.
        var selected = new Dictionary<string, object>();

        if (fr != null)
            selected.AddCollection(fr.GetSelectedFiltersForRequest());
        if (!isAdult)
            selected["is_adult"] = false;
        if (Brand is not null && !string.IsNullOrEmpty(Brand.Code))
            selected["brand"] = new[] { Brand.Code };
        return Task.Run(() =>
            _productsManager.GetFiltersAsync(Argument.Code, new FilterRequestDto(selected)));
    }

    /// <summary>
    /// Uses the page counter to build the offset. After page zero, the first call moves
    /// nextPageCount to 1 and asks for offset 25.
    /// </summary>
    private async Task LoadNextPageCommand()
    {
        if (_loadedAll)
        {
            return;
        }

        nextPageCount++;
        var offset = nextPageCount * ItemsPerPage;
        var products = await Load(offset);

        if (products.IsSuccess)
        {
            _logService.LogInfo("Products for Adults",
                $"Получили новый набор товаров с IsAdult={products.Value.IsAdult}",
                LogType.ApiRequest,
                SystemType.ECom);
            // If the user declines, the same offset is requested again without adult products, so
            // no page is skipped.
            if (_isAdult && !await CheckAgeGate(products.Value.IsAdult))
            {
                _isAdult = false;
                products = await Load(offset);
            }

            if (products.IsSuccess)
            {
                var items = products.Value.Items;
                if (items.Count > 0)
                {
                    if (Argument.ProductsToLoadType == ProductsToLoad.ByCategory &&
                        Argument.Id.HasValue)
                    {
                        AppAnalytics.Ecom.ViewCategoryListing(
                            Argument.Id.Value,
                            nextPageCount + 1,
                            items,
                            Argument.Breadcrumbs);
                    }

                    Products.InsertRange(
                        Products.Count,
                        items.Select(x =>
                        {
                            var model = _viewModelFactory.Invoke(x, CloseDisposable);
                            model.Breadcrumbs = Breadcrumbs;
                            return model;
                        })
                    );
                }
                else
                {
                    // An empty page is the only thing that stops paging. A failed request lowers
                    // nextPageCount again, so the next call asks for that page once more.
                    _loadedAll = true;
                }
            }
        }

        if (products.IsFailure)
            nextPageCount--;
    }

    private Task<Result<ProductResult, DomainError>> Load(int offset = 0)
    {
        // ByBrand with a brand code uses the category-and-brand request. Without one, for example
        // after a filter change cleared it, it uses the plain category request. Any other value
        // yields an UnknownError failure, which LoadProducts turns into the error state.
        return Argument.ProductsToLoadType switch
        {
            ProductsToLoad.ByCategory => LoadProductsByCategory(offset),
            ProductsToLoad.ByBrand when Brand is not null && !string.IsNullOrEmpty(Brand.Code) => Task.Run(() =>
                _productsManager.GetProductsByCategoryAndBrandAsync(
                    Argument.Code,
                    Brand.Code,
                    offset,
                    _selectedSort,
                    _isAdult,
                    ProductFilterResult?.GetSelectedFiltersForRequest(),
                    perPage: ItemsPerPage)),
            ProductsToLoad.ByBrand => LoadProductsByCategory(offset),
            _ => Task.FromResult(Result.Failure<ProductResult, DomainError>(new UnknownError()))
        };
    }

    private Task<Result<ProductResult, DomainError>> LoadProductsByCategory(int offset)
    {
        // Runs the request on the thread pool, with the current sort, adult flag and selected
        // filters read when the task runs.
        return Task.Run(() =>
            _productsManager.GetProductsByCategoryAsync(Argument.Code, offset, _selectedSort, _isAdult,
                ProductFilterResult?.GetSelectedFiltersForRequest(), perPage: ItemsPerPage));
    }

    /// <summary>
    /// Before the dialog has been shown, it returns true without asking if agreement is already Yes
    /// or the page has no adult products. The dialog is shown at most once per screen, Cancelled or
    /// No gives false, and other answers give true. Later calls read the stored agreement rather
    /// than the dialog's answer.
    /// </summary>
    private async Task<bool> CheckAgeGate(bool hasAdultProducts)
    {
        _logService.LogInfo("Products for Adults",
            $@"Проверка на 18+ _ageWasRequested={_ageWasRequested} _ecomContext.AgeGateAgreement={_ecomContext.AgeGateAgreement}",
            LogType.ApiRequest,
            SystemType.ECom);
        if (_ageWasRequested)
        {
            return _ecomContext.AgeGateAgreement == AgreeState.Yes;
        }

        if (_ecomContext.AgeGateAgreement != AgreeState.Yes && hasAdultProducts)
        {
            _ageWasRequested = true;
            var ageDialogResult = await _currentStoreSelectDialog.ShowAgeGateDialogAsync();
            if (ageDialogResult == AgreeState.Cancelled || ageDialogResult == AgreeState.No)
            {
                return false;
            }
        }

        return true;
    }

    private async Task GetSortTypes()
    {
        var sortTypesResult = await Task.Run(() => _productsRepository.GetSortTypes());
        // A failed request falls back to a single default sort, so the sort button still appears.
        SortTypes = sortTypesResult.IsFailure
            ? new List<ProductSortType> { ProductSortTypes.DefaultSort }
            : sortTypesResult.Value.Items;
    }

    private async Task LoadPromotions()
    {
        // Keeps only promotions for this category code placed in the category and subcategory
        // position. On failure banners are hidden, but the list keeps its previous contents.
        var promotionsResult = await _adminContext.GetPromotions(false);

        if (promotionsResult.IsFailure)
        {
            HasBanners = false;
            return;
        }

        SalesBannerList.ReplaceRange(
            promotionsResult.Value
                .Where(b => b.CategoryCode == Argument.Code && b.Positions.Contains(Position.CategorySubcategory))
                .Select(b => new SalesAndNewsItemViewModel(b)));
        HasBanners = SalesBannerList.Count > 0;
    }

    /// <summary>
    /// Until the user chooses, the argument's default sort is matched by direction and field
    /// against the loaded sort types. The result is null if nothing matches or there is no default.
    /// After a choice, _selectedSort is returned.
    /// </summary>
    private ProductSortType GetSelectedSortType()
    {
        if ((_selectedSort == null) && (Argument.DefaultSortSelection != null))
        {
            var defaultSort = Argument.DefaultSortSelection;
            return SortTypes.FirstOrDefault(sortType =>
                sortType.Direction == defaultSort.Direction && sortType.Field == defaultSort.Field);
        }

        return _selectedSort;
    }
}
