/*
 * Runs the home screen. It loads promotion banners, recommendations, orders, tooltips, onboarding
 * and game popups, and exposes them as bindable properties and as observables the view subscribes
 * to for navigation. The constructor wires reactive subscriptions to child view models and to the
 * active store, and each subscription is registered in CloseDisposable. Start launches the loads
 * concurrently, awaits most of them, then pushes popups in a fixed order. OnResumed and OnPaused
 * toggle per-visit flags that gate analytics and the wait-list banner. State is written by Start,
 * payment handling, promotion loading and the receive-method and orders children, so the latest
 * writer wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AdminTool.Onboardings;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Analytics.Loymax;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Deeplinks;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.Drive;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.Logs;
using Lanmerio.Common.NewYearGame;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Profile.Orders;
using Lanmerio.Common.Profile.Orders.Models;
using Lanmerio.Common.Profile.Orders.Services;
using Lanmerio.Common.Profile.WaitList;
using Lanmerio.Common.Promotions;
using Lanmerio.Common.Promotions.ExtraPromotions;
using Lanmerio.Common.Recommendations;
using Lanmerio.Common.Recommendations.Models;
using Lanmerio.Common.Recommendations.ViewModels;
using Lanmerio.Common.Tooltips;
using Lanmerio.Common.UniversalLinks;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;
using Microsoft.Maui.ApplicationModel;
using Command = System.Windows.Input.ICommand;
using MainThread = Lanmerio.Common.Helpers.MainThread;

namespace Lanmerio.Common.Home;

public class HomeViewModel : ScreenViewModel, IYandexMetricaScreenViewModel
{
    public const float BannerRatio = 2.1612904f;
    private const string IS_DRIVE_ONBOARDING_SHOWED_CACHE_KEY = "IS_DRIVE_ONBOARDING_SHOWED_CACHE_KEY";

    private readonly DateTime OnboardingsDisableStartTime = new(2022, 8, 7, 21, 0, 0);
    private readonly DateTime OnboardingsDisableEndTime = new(2022, 8, 28, 21, 0, 0);

    private readonly IEcomContext _ecomContext;
    private readonly DefaultErrorTranslator _errorTranslator;
    private readonly IUserContext _userContext;
    private readonly IAdminContext _adminContext;
    private readonly IProductsRepository _productRepository;
    private readonly ILogService _logService;
    private readonly ILoyaltyPersonalizedGreetingsManager _loyaltyPersonalizedGreetingsManager;
    private readonly IInfoMessageService _infoMessageService;
    private readonly ITooltipsManager _tooltipsManager;
    private readonly IExtraPromotionService _extraPromotionService;
    private readonly ICarsRepository _carsRepository;
    private readonly PaymentUrlHelper _paymentUrlHelper;
    private readonly IOrdersService _ordersService;

    private readonly IUniversalLinksService _universalLinksService;
    private readonly OnboardingsManager _onboardingsManager;
    private readonly AppMetrica _appMetrica;
    private readonly LoymaxPushTokenService _loymaxPushTokenService;
    private readonly WaitListProducts _waitListProducts;
    private readonly IEcomImageLinkProvider _ecomImageLinkProvider;

    /// <summary>
    /// Свойства,управляющие поведением экрана при фокусе, чтобы не показывать повторно лоадер и сообщения
    /// </summary>
    private bool _firstStart = true;
    /// <summary>
    /// Set once onboarding has been triggered and never cleared, so the home-page onboarding opens
    /// at most once per instance even though both Start and OnResumed can request it.
    /// </summary>
    private bool _onboardingWasAddedToQueue;
    private bool? _locationPermissionGranted;

    /// <summary>
    /// Guards TrackRepeatCompletedOrder so the repeat-last-order impression is reported at most
    /// once per instance.
    /// </summary>
    private bool _repeatCompletedOrderTracked;
    /// <summary>
    /// Cleared in OnPaused, so season offer impressions are reported once per visit to the screen
    /// rather than once per instance.
    /// </summary>
    private bool _seasonOffersTracked;

    /// <summary>
    /// Id of the last banner reported by OnBannerShown. It starts at -1, so the first banner shown
    /// is reported unless its id is -1.
    /// </summary>
    private int _lastTrackedBannerId = -1;

    /// <summary>
    /// Private subjects are the write side of navigation events; the public IObservable properties
    /// further down expose them, most of them through Debounce.
    /// </summary>
    private readonly Subject<Unit> _openSoftUpdatePopup = new();
    /// <summary>
    /// Input/output pair: a value pushed into _openCatalogInput reaches OpenCatalogCommand only
    /// after the Debounce(1000) subscription in the constructor forwards it to _openCatalogOutput.
    /// </summary>
    private readonly Subject<Unit> _openCatalogInput = new();
    private readonly Subject<Unit> _openCatalogOutput = new();
    private readonly Subject<Unit> _openFavorites = new();
    private readonly Subject<Unit> _openShopList = new();
    private readonly Subject<Unit> _retry = new();
    /// <summary>
    /// Same input/output pattern as the catalog pair: OpenProductsCommand only sees parameters that
    /// have passed the Debounce(1000) stage set up in the constructor.
    /// </summary>
    private readonly Subject<ProductsViewModel.Parameter> _openProductsInput = new();
    private readonly Subject<ProductsViewModel.Parameter> _openProductsOutput = new();
    private readonly Subject<PromotionViewModel.Parameter> _openPromotion = new();
    private readonly Subject<Unit> _navigateOrders = new();
    private readonly Subject<Deeplink> _openDeeplink = new();
    private readonly Subject<Unit> _showPersonalizedGreetingTrigger = new();
    private readonly Subject<Unit> _myOffers = new();
    private readonly Subject<Unit> _openNewYearGamePopup = new();
    private readonly Subject<Unit> _openNewYearGame = new();
    private readonly Subject<SantaPopupDialogViewModel.Parameter> _openNewYearSantaPopup = new();
    private readonly Subject<TooltipViewModel.Parameter> _openTooltips = new();
    private readonly Subject<ExtraPromotionViewModel.Parameter> _openExtraPromotion = new();

    public UICommand OpenSalesAndNewsCommand { get; private set; } = new();

    public HomeViewModel(
        IEcomContext ecomContext,
        DefaultErrorTranslator errorTranslator,
        IUserContext userContext,
        IAdminContext adminContext,
        ILogService logService,
        RecommendationsViewModel recommendations,
        IProductsRepository productsRepository,
        Func<ICollection<IDisposable>, Func<List<OrderItemViewModel>, Task>, OrdersHomeViewModel> orderViewModelFactory,
        ILoyaltyPersonalizedGreetingsManager loyaltyPersonalizedGreetingsManager,
        IInfoMessageService infoMessageService,
        ITooltipsManager tooltipsManager,
        IExtraPromotionService extraPromotionService,
        ICarsRepository carsRepository,
        PaymentUrlHelper paymentUrlHelper,
        IOrdersService ordersService,
        IUniversalLinksService universalLinksService,
        OnboardingsManager onboardingsManager,
        AppMetrica appMetrica,
        Func<ScreenViewModel, ReceiveMethodSelectElementViewModel> receiveMethodVMFactory,
        Func<ScreenViewModel, LoyaltyCardElementViewModel> loyaltyCardVMFactory,
        LoymaxPushTokenService loymaxPushTokenService,
        WaitListProducts waitListProducts,
        IEcomImageLinkProvider ecomImageLinkProvider)
    {
        _infoMessageService = infoMessageService;
        _ecomContext = ecomContext;
        _errorTranslator = errorTranslator;
        _userContext = userContext;
        _adminContext = adminContext;
        _logService = logService;
        _productRepository = productsRepository;
        _loyaltyPersonalizedGreetingsManager = loyaltyPersonalizedGreetingsManager;
        _tooltipsManager = tooltipsManager;
        _carsRepository = carsRepository;
        _paymentUrlHelper = paymentUrlHelper;
        _ordersService = ordersService;
        _universalLinksService = universalLinksService;
        _onboardingsManager = onboardingsManager;
        _loymaxPushTokenService = loymaxPushTokenService;
        _waitListProducts = waitListProducts;
        _ecomImageLinkProvider = ecomImageLinkProvider;
        _appMetrica = appMetrica;
        // The banner receives OnWaitListNotificationClicked as its click callback, so tapping it
        // raises OpenWaitListCommand.
        WaitListNotificationBanner = new WaitListNotificationBanner(_ecomImageLinkProvider, OnWaitListNotificationClicked);

        _extraPromotionService = extraPromotionService;
        // The orders child gets CloseDisposable to register its own subscriptions, and OpenPayment
        // as the callback it invokes with its order list when payment is requested.
        OrdersHomeViewModel = orderViewModelFactory(CloseDisposable, OpenPayment);
        Recommendations = recommendations.Setup(CloseDisposable, this);

        // Each child is stored in its own property and also added to the base ElementViewModels
        // list, with this screen passed to its factory.
        ElementViewModels.Add(ReceiveMethodViewModel = receiveMethodVMFactory(this));
        ElementViewModels.Add(LoyaltyCardViewModel = loyaltyCardVMFactory(this));

        // Computed once here, so later config or profile changes do not update it. It is true only
        // when PriceCheckerEnabled is true and the audience matches. All enables it for everyone.
        // Anonymous or Registered require the profile Audience to equal the configured value, and
        // a null profile gives false. Any other audience gives false. Example: configured
        // Registered with profile audience Anonymous gives false.
        IsPriceCheckerEnabled = (_adminContext.AppConfig?.PriceCheckerEnabled ?? false)
            && _adminContext.AppConfig?.PricecheckerAudience switch
            {
                AudienceType.All => true,
                AudienceType.Anonymous or AudienceType.Registered => _userContext.Profile?.Audience ==
                    _adminContext.AppConfig?.PricecheckerAudience,
                _ => false
            };

        // Game banner flag and URLs are also read only at construction; missing URLs become empty
        // strings.
        GameBannerEnabled = _adminContext.IsGameActive() && _adminContext.AppConfig.GameConfig?.BannerEnabled is true;

        GameBannerAnimationUrl = _adminContext.AppConfig?.GameConfig?.BannerAnimationUrl ?? string.Empty;
        GameBannerImageUrl = _adminContext.AppConfig?.GameConfig?.BannerImageUrl ?? string.Empty;

        // Any receive-method global state other than Default puts the whole screen into Error, and
        // a return to Default clears it.
        ReceiveMethodViewModel.OnPropertyChanges(x => x.GlobalState).Subscribe(state => State = state
            switch
        {
            ReceiveMethodSelectElementViewModel.GlobalVisualState.Default => VisualState.Default,
            _ => VisualState.Error
        }).AddTo(CloseDisposable);

        // The input subject is debounced here, so OpenCatalogCommand needs no further debouncing
        // of its own.
        _openCatalogInput.Debounce(1000).Subscribe(_ => _openCatalogOutput.OnNext(Unit.Default))
            .AddTo(CloseDisposable);

        _openProductsInput.Debounce(1000).Subscribe(param => _openProductsOutput.OnNext(param))
            .AddTo(CloseDisposable);

        // Retry taps go through PerformDebouncingTask into Start, so OnRetry reruns the whole
        // startup sequence, including the loader.
        _retry.PerformDebouncingTask(Start).Subscribe().AddTo(CloseDisposable);

        // Orders state changes are moved onto MainThread.Scheduler before they are applied,
        // because State raises property change notifications for the bound view.
        OrdersHomeViewModel.OnStateChanged
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(state => State = state)
            .AddTo(CloseDisposable);

        // Promotions are reloaded only when the active store's city FiasId changes.
        // DistinctUntilChanged skips switches between stores in the same city.
        _ecomContext.OnPropertyChanges(x => x.ActiveStore).Select(x => x.City.FiasId).DistinctUntilChanged()
            .PerformSamplingTask(OnRegionChange)
            .Subscribe()
            .AddTo(CloseDisposable);

        // Every ActiveStore change, even within one city, reloads recommendations, because the
        // recommendation request embeds the store id.
        _ecomContext.OnPropertyChanges(x => x.ActiveStore)
            .PerformTask(OnStoreChange)
            .Subscribe()
            .AddTo(CloseDisposable);

        // A third ActiveStore subscription refreshes the wait-list badge. UpdateWaitListInfo
        // decides whether the banner is also refreshed.
        _ecomContext.OnPropertyChanges(x => x.ActiveStore)
            .PerformTask(UpdateWaitListInfo)
            .Subscribe()
            .AddTo(CloseDisposable);

        // Address selection requests from the receive-method child are forwarded unchanged as
        // OpenAddressCheckCommand.
        ReceiveMethodViewModel.OpenAddressSelectionCommand
            .PerformDebouncingTask(p =>
            {
                OpenAddressCheckCommand.Trigger(p);
                return Task.CompletedTask;
            })
            .Subscribe()
            .AddTo(CloseDisposable);

        // Pull-to-refresh requests run OnRefresh through PerformDebouncingTask.
        RefreshCommand
            .PerformDebouncingTask(OnRefresh)
            .Subscribe()
            .AddTo(CloseDisposable);

        // Season offer taps from the view are routed to OnSeasonOfferClicked, and banner
        // impressions to OnBannerShown below.
        SeasonOfferClickCommand.Subscribe(OnSeasonOfferClicked)
            .AddTo(CloseDisposable);

        BannerShownCommand.Subscribe(OnBannerShown)
            .AddTo(CloseDisposable);
    }

    /// <summary>
    /// True when the config has an AppVersion flagged for automatic popup and its New value
    /// differs, ignoring case, from LastNewAppVersion. ShowSoftUpdatePopupIfNeed stores New, so the
    /// popup fires once per new value. Example: New "b1" against stored "B1" counts as equal, which
    /// gives false.
    /// </summary>
    private bool IsPopupShouldBeAutoFirstShown =>
        _adminContext.AppConfig?.AppVersion != null &&
        _adminContext.AppConfig.AppVersion.IsPopupAutoFirstShown &&
        !string.Equals(_adminContext.AppConfig.AppVersion.New, _adminContext.LastNewAppVersion,
            StringComparison.OrdinalIgnoreCase);

    UserNotificationBanner? userNotificationBanner;

    public UserNotificationBanner? UserNotificationBanner
    {
        get => userNotificationBanner;
        private set
        {
            if (Equals(userNotificationBanner, value))
                return;
            userNotificationBanner = value;
            RaisePropertyChanged();
        }
    }

    public WaitListNotificationBanner WaitListNotificationBanner { get; }

    VisualState state = VisualState.InProgress;

    public VisualState State
    {
        get => state;
        private set
        {
            if (state == value)
                return;
            state = value;
            RaisePropertyChanged();
        }
    }

    string? errorTitle = string.Empty;

    public string? ErrorTitle
    {
        get => errorTitle;
        private set
        {
            // String properties compare ignoring case, so a value that differs only in letter case
            // is neither stored nor announced.
            if (string.Equals(errorTitle, value, StringComparison.OrdinalIgnoreCase))
                return;
            errorTitle = value;
            RaisePropertyChanged();
        }
    }

    string? errorMessage = string.Empty;

    public string? ErrorMessage
    {
        get => errorMessage;
        private set
        {
            if (string.Equals(errorMessage, value, StringComparison.OrdinalIgnoreCase))
                return;
            errorMessage = value;
            RaisePropertyChanged();
        }
    }

    public bool DigitalCatalogVisible => DigitalCatalogBanner != null;

    BannerItemViewModel? digitalCatalogBanner;

    public BannerItemViewModel? DigitalCatalogBanner
    {
        get => digitalCatalogBanner;
        private set
        {
            // Also raises DigitalCatalogVisible, which is derived from this property and has no
            // setter to raise it.
            if (Equals(digitalCatalogBanner, value))
                return;
            digitalCatalogBanner = value;
            RaisePropertyChanged(nameof(DigitalCatalogVisible));
            RaisePropertyChanged(nameof(DigitalCatalogBanner));
        }
    }

    IReadOnlyList<BannerItemViewModel> firstSlider = new List<BannerItemViewModel>();

    public IReadOnlyList<BannerItemViewModel> FirstSlider
    {
        get => firstSlider;
        private set
        {
            // List<T> does not override Equals, so this is a reference check, and every list newly
            // built by LoadPromotions raises a change even when its content is the same.
            if (Equals(firstSlider, value))
                return;
            firstSlider = value;
            RaisePropertyChanged();
        }
    }

    IReadOnlyList<BannerItemViewModel> secondSlider = new List<BannerItemViewModel>();

    public IReadOnlyList<BannerItemViewModel> SecondSlider
    {
        get => secondSlider;
        private set
        {
            if (Equals(secondSlider, value))
                return;
            secondSlider = value;
            RaisePropertyChanged();
        }
    }

    IReadOnlyList<BannerItemViewModel> thirdSlider = new List<BannerItemViewModel>();

    public IReadOnlyList<BannerItemViewModel> ThirdSlider
    {
        get => thirdSlider;
        private set
        {
            if (Equals(thirdSlider, value))
                return;
            thirdSlider = value;
            RaisePropertyChanged();
        }
    }

    bool seasonOffersVisible = false;

    public bool SeasonOffersVisible
    {
        get => seasonOffersVisible;
        private set
        {
            if (seasonOffersVisible == value)
                return;
            seasonOffersVisible = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// LoadPromotions refills this collection in place with ReplaceRange, so the bound instance
    /// stays the same and the setter is not used there.
    /// </summary>
    ObservableRangeCollection<SeasonOfferItemViewModel> seasonOffers = new();

    public ObservableRangeCollection<SeasonOfferItemViewModel> SeasonOffers
    {
        get => seasonOffers;
        private set
        {
            if (Equals(seasonOffers, value))
                return;
            seasonOffers = value;
            RaisePropertyChanged();
        }
    }

    public string ShopsCardTitle => "Магазины\nрядом";

    public string SalesAndNewsCardTitle => "Акции\nи новости";

    public string SuggestionCardTitle => "Мои\nпредложения";

    public string CharityTitle => "Благотворительный фонд Маркетон";

    public string SeasonOffersTitle => "Сейчас сезон";

    public string SearchPlaceholder => "Найти в Маркетон";

    /// <summary>
    /// Falls back to the default label when the game config or its ButtonText is missing.
    /// </summary>
    public string NewYearGamePlayButtonText => _adminContext.AppConfig?.GameConfig?.ButtonText ?? "Играть";

    bool gameBannerEnabled;

    public bool GameBannerEnabled
    {
        get => gameBannerEnabled;
        private set
        {
            if (gameBannerEnabled == value)
                return;
            gameBannerEnabled = value;
            RaisePropertyChanged();
        }
    }

    string gameBannerAnimationUrl;

    public string GameBannerAnimationUrl
    {
        get => gameBannerAnimationUrl;
        private set
        {
            if (string.Equals(gameBannerAnimationUrl, value, StringComparison.OrdinalIgnoreCase))
                return;
            gameBannerAnimationUrl = value;
            RaisePropertyChanged();
        }
    }

    string gameBannerImageUrl;

    public string GameBannerImageUrl
    {
        get => gameBannerImageUrl;
        private set
        {
            if (string.Equals(gameBannerImageUrl, value, StringComparison.OrdinalIgnoreCase))
                return;
            gameBannerImageUrl = value;
            RaisePropertyChanged();
        }
    }

    bool charityTitleVisible = false;

    public bool CharityTitleVisible
    {
        get => charityTitleVisible;
        private set
        {
            if (charityTitleVisible == value)
                return;
            charityTitleVisible = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Read from AppConfig on each access rather than cached, unlike the game banner values.
    /// </summary>
    public int BannerAutoscrollDelay => _adminContext.AppConfig.BannerAutoscrollDelay;

    /// <summary>
    /// Triggered by OnPriceCheckerClicked only while IsPriceCheckerEnabled is true.
    /// </summary>
    public UICommand OpenPriceChecker { get; } = new();
    /// <summary>
    /// Debounce is called again on the shared subject each time one of these expression-bodied
    /// properties is read, so taps in quick succession reach the subscriber as one event.
    /// </summary>
    public IObservable<Unit> OpenSoftUpdatePopupCommand =>
        _openSoftUpdatePopup.Debounce(300);

    /// <summary>
    /// Exposes the output subject directly, because debouncing already happens between input and
    /// output in the constructor.
    /// </summary>
    public IObservable<ProductsViewModel.Parameter> OpenProductsCommand
        => _openProductsOutput;

    public IObservable<Unit> OpenCatalogCommand
        => _openCatalogOutput;

    public IObservable<Unit> OpenFavoritesCommand => _openFavorites.Debounce(300);

    public UICommand OpenWaitListCommand { get; } = new();

    public IObservable<Unit> OpenShopListCommand =>
        _openShopList.Debounce(300);

    public IObservable<PromotionViewModel.Parameter> OpenPromotionDetailsCommand =>
        _openPromotion.Debounce(300);

    public IObservable<Deeplink> OpenDeeplinkCommand =>
        _openDeeplink.Debounce(300);

    public IObservable<Unit> OnNavigateOrders =>
        _navigateOrders.Debounce(300);

    public IObservable<Unit> ShowPersonalizedTriggerCommand =>
        _showPersonalizedGreetingTrigger.Debounce(300);

    public IObservable<Unit> OpenMyOffersCommand =>
        _myOffers.Debounce(300);

    public IObservable<Unit> OpenNewYearGamePopupCommand =>
        _openNewYearGamePopup.Debounce(300);

    public IObservable<SantaPopupDialogViewModel.Parameter> OpenNewYearSantaPopupCommand =>
        _openNewYearSantaPopup.Debounce(300);

    public IObservable<Unit> OpenNewYearGameCommand =>
        _openNewYearGame.Debounce(300);

    public UICommand<AddressViewModel.Parameter> OpenAddressCheckCommand { get; } = new();

    UICommand<OnboardingsViewModel.Parameter> openOnboardingsCommand = new();

    /// <summary>
    /// Unlike the other commands, this one has a public setter that raises a change notification
    /// when a different instance is assigned.
    /// </summary>
    public UICommand<OnboardingsViewModel.Parameter> OpenOnboardingsCommand
    {
        get => openOnboardingsCommand;
        set
        {
            if (Equals(openOnboardingsCommand, value))
                return;
            openOnboardingsCommand = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Tooltips and extra promotion expose their subjects with no debounce; Start pushes each at
    /// most once per run.
    /// </summary>
    public IObservable<TooltipViewModel.Parameter> OpenTooltipsCommand =>
        _openTooltips;

    public IObservable<ExtraPromotionViewModel.Parameter> OpenExtraPromotion =>
        _openExtraPromotion;

    public UICommand<CheckoutWebViewModel.Parameter> OpenPaymentCommand { get; } = new();

    public UICommand SeasonOffersScrollCommand { get; } = new();

    public UICommand<SeasonOfferItemViewModel> SeasonOfferClickCommand { get; } = new();

    public UICommand RefreshCommand { get; } = new();

    public UICommand RefreshDoneCommand { get; } = new();

    public UICommand<BannerItemViewModel> BannerShownCommand { get; } = new();

    public OrdersHomeViewModel OrdersHomeViewModel { get; }

    public RecommendationsViewModel Recommendations { get; }

    public ReceiveMethodSelectElementViewModel ReceiveMethodViewModel { get; }

    public LoyaltyCardElementViewModel LoyaltyCardViewModel { get; }

    /// <summary>
    /// "Main" also answers both explicit IYandexMetricaScreenViewModel members at the end of the
    /// class.
    /// </summary>
    protected override string ScreenName => "Main";

    public override async Task Start()
    {
        // The loader is shown before base startup and is replaced with Default only after the
        // awaited load group finishes.
        State = VisualState.InProgress;

        await base.Start();

        // A failure to initialise metrics is caught here, so the remaining startup steps still
        // run.
        try
        {
            AppAnalytics.YandexMetricaSdk.InitMetrica();
        }
        catch (Exception)
        {
        }

        // Push token registration and recommendation loading are fire-and-forget; Start never
        // waits for them.
        _loymaxPushTokenService.SetPushToken().SafeFireAndForget();

        // The remaining loads start together and are awaited as one group. If any of them faults,
        // WhenAll rethrows and none of the steps after it run.
        var getSortTypes = GetSortTypes();
        var loadPromotions = LoadPromotions();
        LoadRecommendations().SafeFireAndForget();
        var loadPersonalGreeting = LoadPersonalGreeting();
        var getTooltips = _tooltipsManager.GetTooltips();
        // Cars are fetched with forceUpdate so the list reflects the server on every start.
        var getCars = _carsRepository.GetCars(forceUpdate: true);
        var onboardingsTask = _onboardingsManager.ShouldShowOnboardings(OnboardingPositionType.HomePage);
        var loadOrders = OrdersHomeViewModel.Load();

        await Task.WhenAll(
            getSortTypes,
            loadPromotions,
            loadPersonalGreeting,
            getTooltips,
            getCars,
            loadOrders,
            onboardingsTask);

        TrackSeasonOffers();

        // Rebuilt from the current config on every Start, with OnSoftUpdateClicked as its action.
        UserNotificationBanner = UserNotificationBanner.CreateOrNull(_adminContext.AppConfig, OnSoftUpdateClicked);
        State = VisualState.Default;

        // The personalized greeting is pushed only after State becomes Default, using the greeting
        // data loaded in the awaited group.
        if (_loyaltyPersonalizedGreetingsManager.GreetingShouldBeShown)
            _showPersonalizedGreetingTrigger.OnNext(Unit.Default);

        ShowSoftUpdatePopupIfNeed();

        // Both tasks were awaited by WhenAll, so reading Result does not block. The queue flag
        // stops a second onboarding if Start runs again after a retry.
        var onboardingShouldShow = onboardingsTask.IsCompletedSuccessfully && onboardingsTask.Result;
        if (onboardingShouldShow && !_onboardingWasAddedToQueue)
        {
            OpenOnboardingsCommand.Trigger(new OnboardingsViewModel.Parameter(OnboardingPositionType.HomePage));
            _onboardingWasAddedToQueue = true;
        }

        if (getTooltips.IsCompletedSuccessfully)
        {
            var tooltipsResult = getTooltips.Result;
            if (tooltipsResult.IsSuccess
                && tooltipsResult.Value is { Length: > 0 })
            {
                var tooltips = tooltipsResult.Value;
                // Only an explicit false removes ExpressPoints tooltips; a missing LoyaltyConfig
                // keeps them. Example: three tooltips with one ExpressPoints target leave two to
                // show. If every tooltip targets ExpressPoints, nothing is pushed.
                if (_adminContext.AppConfig.LoyaltyConfig?.EPointsBalanceEnabled == false)
                {
                    tooltips = tooltips.Where(t =>
                            t.Target != TooltipTargetType.ExpressPoints)
                        .ToArray();
                }

                if (tooltips.Length > 0)
                {
                    _openTooltips.OnNext(new TooltipViewModel.Parameter(tooltips));
                    // The delay runs only when tooltips were pushed, and it separates them from
                    // the extra promotion and game popups that follow.
                    await Task.Delay(200);
                }
            }
        }

        // The extra promotion service is asked for this screen; a null result pushes nothing.
        var extraPromotion = _extraPromotionService.GetPromotionsFor(this);
        if (extraPromotion != null)
        {
            _openExtraPromotion.OnNext(new ExtraPromotionViewModel.Parameter(extraPromotion));
        }

        // The game popup is considered only when the game is active and the config lists at least
        // one animation, and GetNextGameAnimation may still return null.
        if (_adminContext.IsGameActive()
            && _adminContext.AppConfig.GameConfig.Animations.Any())
        {
            var animation = _adminContext.GetNextGameAnimation();
            if (animation != null)
            {
                _openNewYearSantaPopup.OnNext(new SantaPopupDialogViewModel.Parameter(animation,
                    NewYearGamePlayPosition.Home));
            }
        }

        // Wait-list banner data is fetched on a thread-pool thread without holding up Start.
        Task.Run(async () =>
        {
            var result = await _waitListProducts.GetNotificationData();
            WaitListNotificationBanner.ShowOrNot(result);
        }).SafeFireAndForget();

        // Runs after the orders load so HasLastCompletedOrder reflects the fresh data.
        TrackRepeatCompletedOrder();
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();
        // Lets UpdateWaitListInfo show the banner when the store changes while this screen is
        // visible.
        _isCurrentScreen = true;
        SeasonOffersScrollCommand.Trigger();
        _logService.LogInfo(nameof(HomeViewModel), "Открыт Главный экран", LogType.UserAction, SystemType.MobileApp);

        AppAnalytics.Digenetica.ViewHome();
        // Also called here: once OnPaused has cleared the flag, each return to the screen reports
        // loaded season offers again.
        TrackSeasonOffers();

        if (_locationPermissionGranted == false)
            _locationPermissionGranted = await PermissionExtensions.CheckAsyncSafe<Permissions.LocationWhenInUse>() ==
                                         PermissionStatus.Granted;

        TrackRepeatCompletedOrder();

        // Authorized users get a full refresh on every resume, including the first.
        if (_userContext.Authorized)
            RefreshCommand.Trigger();

        // Skipped on the first resume because Start already queued the onboarding check; later
        // resumes ask the manager again.
        if (!_firstStart //Не проверяем во время Start
            && await _onboardingsManager.ShouldShowOnboardings(OnboardingPositionType.HomePage)
            && !_onboardingWasAddedToQueue)
        {
            OpenOnboardingsCommand.Trigger(
                new OnboardingsViewModel.Parameter(OnboardingPositionType.HomePage));
            _onboardingWasAddedToQueue = true;
        }

        // Start already fetched wait-list data, so only later resumes fetch it again.
        if (!_firstStart)
        {
            Task.Run(async () =>
            {
                var result = await _waitListProducts.GetNotificationData();
                WaitListNotificationBanner.ShowOrNot(result);
            }).SafeFireAndForget();
        }

        _firstStart = false;
    }

    public override Task OnPaused()
    {
        _isCurrentScreen = false;
        // Resetting the flag lets TrackSeasonOffers report impressions again on the next resume,
        // and the banner is hidden so it does not stay up while the screen is away.
        _seasonOffersTracked = false;
        WaitListNotificationBanner.Hide();
        return base.OnPaused();
    }

    bool isPriceCheckerEnabled;

    public bool IsPriceCheckerEnabled
    {
        get => isPriceCheckerEnabled;
        private set
        {
            if (isPriceCheckerEnabled == value)
                return;
            isPriceCheckerEnabled = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// The price checker opens after the camera permission request completes, whatever status that
    /// request returns.
    /// </summary>
    public async Task OnPriceCheckerClicked()
    {
        if (IsPriceCheckerEnabled)
        {
            await Permissions.RequestAsync<Permissions.Camera>();
            OpenPriceChecker.Trigger();
        }
    }

    /// <summary>
    /// The receive-method sync finishes before the three loads start in parallel, and
    /// RefreshDoneCommand fires only after all of them complete.
    /// </summary>
    public async Task OnRefresh()
    {
        await _ecomContext.SyncReceiveMethodQueued(false);

        await Task.WhenAll(
            LoyaltyCardViewModel.Load(),
            ReceiveMethodViewModel.LoadReceiveMethods(),
            OrdersHomeViewModel.Load());

        SeasonOffersScrollCommand.Trigger();
        RefreshDoneCommand.Trigger();
    }

    /// <summary>
    /// Only the orders block is reloaded; other home content is left as is.
    /// </summary>
    public Task OnIAmHereWithAuto()
    {
        OrdersHomeViewModel.ReloadCommand.Trigger();
        return Task.CompletedTask;
    }

    public void OnSoftUpdateClicked()
    {
        _openSoftUpdatePopup.OnNext(Unit.Default);
    }

    public void OnWaitListNotificationClicked()
    {
        OpenWaitListCommand.Trigger();
    }

    public void OnOpenSalesAndNewsClicked()
    {
        AppAnalytics.Firebase.ButtonClick("main_tap_on_sales_and_news");
        OpenSalesAndNewsCommand.Trigger();
    }

    public void MyOffersClicked()
    {
        AppAnalytics.Firebase.ButtonClick("main_tap_on_my_offers");
        AppAnalytics.AppMetrica.TapMainOnMyOffers();
        _myOffers.OnNext(Unit.Default);
    }

    public void OnOpenShopListClicked()
    {
        _openShopList.OnNext(Unit.Default);
    }

    public void OnRetry()
    {
        _retry.OnNext(Unit.Default);
    }

    private bool _isCurrentScreen;

    /// <summary>
    /// The badge is updated on every store change. The notification banner is updated only while
    /// _isCurrentScreen is true, which is set in OnResumed and cleared in OnPaused.
    /// </summary>
    private Task UpdateWaitListInfo(Store _)
    {
        return Task.Run(async () =>
        {
            await _waitListProducts.UpdateBadge();

            if (_isCurrentScreen)
            {
                var result = await _waitListProducts.GetNotificationData();
                WaitListNotificationBanner.ShowOrNot(result);
            }
        });
    }

    /// <summary>
    /// Only consecutive repeats are skipped. Example: banners with ids 5, 5, 7, 5 shown in turn are
    /// reported as 5, 7, 5.
    /// </summary>
    private void OnBannerShown(BannerItemViewModel viewModel)
    {
        if (viewModel.Promotion.Id == _lastTrackedBannerId)
            return;

        AppAnalytics.Firebase.ViewPromotion(viewModel.Promotion);

        AppAnalytics.AppMetrica.TrackEvent("promoView", ("promoId", viewModel.Promotion.Id.ToString()),
            ("promoName", viewModel.Promotion.Name));

        _lastTrackedBannerId = viewModel.Promotion.Id;
    }

    /// <summary>
    /// Reports every season offer once per visit. An empty list leaves the flag false, so a later
    /// call after promotions arrive still reports them.
    /// </summary>
    private void TrackSeasonOffers()
    {
        if (_seasonOffersTracked)
            return;

        if (SeasonOffers.Any())
            _seasonOffersTracked = true;

        foreach (var seasonOffer in SeasonOffers)
        {
            AppAnalytics.Firebase.ViewPromotion(seasonOffer.Promotion);

            AppAnalytics.AppMetrica.TrackEvent(
                "promoView",
                ("promoId", seasonOffer.Promotion.Id.ToString()),
                ("promoName", seasonOffer.Promotion.Name),
                ("promoFormat", "seasonal"));
        }
    }

    /// <summary>
    /// Click tracking happens before branching. Catalog banners open only their deeplink, with an
    /// empty id when DeeplinkId is null, and do nothing more without one. Other kinds open
    /// promotion details by banner Id.
    /// </summary>
    public void OnBannerClicked(BannerItemViewModel? bannerViewModel)
    {
        if (bannerViewModel == null)
            return;

        TrackBannerClick(bannerViewModel);

        if (bannerViewModel.PromotionKind == PromotionKind.Catalog)
        {
            if (bannerViewModel.Deeplink != null)
                _openDeeplink.OnNext(new Deeplink(bannerViewModel.Deeplink.Value, bannerViewModel.DeeplinkId ?? string.Empty));
            return;
        }

        _openPromotion.OnNext(new PromotionViewModel.Parameter(bannerViewModel.Id));
    }

    /// <summary>
    /// Order of checks: a catalog offer uses its deeplink; otherwise a DeeplinkId accepted by the
    /// universal links service is handled there; anything else opens promotion details.
    /// </summary>
    public void OnSeasonOfferClicked(SeasonOfferItemViewModel seasonOfferViewModel)
    {
        _appMetrica.SeasonOfferClick(seasonOfferViewModel.Promotion);

        if (seasonOfferViewModel.PromotionKind == PromotionKind.Catalog)
        {
            if (seasonOfferViewModel.Deeplink != null)
                _openDeeplink.OnNext(new Deeplink(seasonOfferViewModel.Deeplink.Value, seasonOfferViewModel.DeeplinkId ?? string.Empty));
            return;
        }

        if (_universalLinksService.ShouldHandleLink(seasonOfferViewModel.DeeplinkId))
        {
            _universalLinksService.HandleLink(seasonOfferViewModel.DeeplinkId);
            return;
        }

        _openPromotion.OnNext(new PromotionViewModel.Parameter(seasonOfferViewModel.Id));
    }

    /// <summary>
    /// Запускает <see cref="Task"/> запросившей сторорны без необходимости ожидать ее завершения.
    /// </summary>
    /// <param name="task"><see cref="Task"/> асинхронной задачи.</param>
    public void RunTask(Task task)
        => RunTaskAsync(task).SafeFireAndForget();

    public void OpenOrders()
        => _navigateOrders.OnNext(Unit.Default);

    /// <summary>
    /// LastNewAppVersion is written before the popup is emitted, which makes
    /// IsPopupShouldBeAutoFirstShown false on later Starts for the same version.
    /// </summary>
    private void ShowSoftUpdatePopupIfNeed()
    {
        if (IsPopupShouldBeAutoFirstShown)
        {
            _adminContext.LastNewAppVersion = _adminContext.AppConfig.AppVersion.New;
            _openSoftUpdatePopup.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// Shows the loader for the duration of the given task and switches back to Default once it
    /// completes.
    /// </summary>
    private async Task RunTaskAsync(Task task)
    {
        State = VisualState.InProgress;
        await task;
        State = VisualState.Default;
    }

    /// <summary>
    /// Reports only when a completed order exists. Until then the flag stays false, so later Start
    /// or OnResumed calls check again.
    /// </summary>
    private void TrackRepeatCompletedOrder()
    {
        if (_repeatCompletedOrderTracked)
            return;

        if (OrdersHomeViewModel.HasLastCompletedOrder)
        {
            _repeatCompletedOrderTracked = true;
            AppAnalytics.AppMetrica.RepeatLastCompletedOrderShown();
        }
    }

    private async Task GetSortTypes()
    {
        await _productRepository.GetSortTypes();
    }

    /// <summary>
    /// On failure the screen goes to Error with a translated title and message, and the existing
    /// banner lists stay unchanged. On success one promotion list is split by Positions, and a
    /// promotion with several positions appears in every matching list.
    /// </summary>
    private async Task LoadPromotions()
    {
        var result = await _adminContext.GetPromotions();
        if (result.IsFailure)
        {
            State = VisualState.Error;
            (ErrorTitle, ErrorMessage) = _errorTranslator.Translate(result.Error);
            return;
        }

        // Only the first digital catalog promotion is kept; with none, the banner is null and
        // DigitalCatalogVisible is false.
        DigitalCatalogBanner = result.Value
            .Where(b => b.Positions.Contains(Position.DigitalCatalog))
            .Select(b => new BannerItemViewModel(b))
            .FirstOrDefault();

        FirstSlider = result.Value
            .Where(b => b.Positions.Contains(Position.FirstSlider))
            .Select(b => new BannerItemViewModel(b))
            .ToList();

        // Promotions positioned as Body are shown in the second slider together with SecondSlider
        // ones.
        SecondSlider = result.Value
            .Where(b => b.Positions.Contains(Position.SecondSlider) ||
                        b.Positions.Contains(Position.Body))
            .Select(b => new BannerItemViewModel(b))
            .ToList();

        ThirdSlider = result.Value
            .Where(b => b.Positions.Contains(Position.ThirdSlider))
            .Select(b => new BannerItemViewModel(b))
            .ToList();

        SeasonOffers.ReplaceRange(result.Value
            .Where(b => b.Positions.Contains(Position.SeasonOffers))
            .Select(b => new SeasonOfferItemViewModel(b)));

        SeasonOffersVisible = SeasonOffers.Any();

        // The charity heading is tied to the third slider: it is visible only when that slider has
        // banners.
        CharityTitleVisible = ThirdSlider.Count > 0;
    }

    /// <summary>
    /// Runs on a thread-pool thread. Both recommendation blocks use the active store id, which is
    /// why OnStoreChange calls this again.
    /// </summary>
    private Task LoadRecommendations()
    {
        return Task.Run(async () =>
        {
            var request = new RecommendationBuilder()
                .AddPersonal("Персональные рекомендации", "home_pr_recom", _ecomContext.ActiveStore.Id.ToString())
                .AddPopular("Хиты продаж", "home_popular_recom", _ecomContext.ActiveStore.Id.ToString())
                .Build();

            await Recommendations.Load(request);
        });
    }

    /// <summary>
    /// Example: the banner at index 2 of FirstSlider gives position 3 and
    /// "main_tap_on_banner_up_3". A banner not in FirstSlider is looked up in SecondSlider, and one
    /// found in neither gets position 0, since IndexOf returns -1.
    /// </summary>
    private void TrackBannerClick(BannerItemViewModel banner)
    {
        var isFirstSlider = FirstSlider.Contains(banner);
        var bannerPosition = (isFirstSlider ? FirstSlider.ToList().IndexOf(banner) : SecondSlider.ToList().IndexOf(banner)) + 1;
        AppAnalytics.Firebase.ButtonClick(isFirstSlider
            ? $"main_tap_on_banner_up_{bannerPosition}"
            : $"main_tap_on_banner_down_{bannerPosition}");
        AppAnalytics.Firebase.ClickPromotion(banner.Promotion);
        AppAnalytics.AppMetrica.TrackEvent("promoClick", ("promoId", banner.Id.ToString()),
            ("promoName", banner.Name));
        AppAnalytics.AppMetrica.PersonalOfferTapped(banner.Id, banner.Name, bannerPosition, this);
    }

    public void OnSearchClicked()
    {
        AppAnalytics.Firebase.ButtonClick("main_tap_on_search");
    }

    /// <summary>
    /// The retired-user greeting setup runs synchronously before the cache load task is returned,
    /// so Start awaits only the load.
    /// </summary>
    private Task LoadPersonalGreeting()
    {
        _loyaltyPersonalizedGreetingsManager.TrySetupGreetingForRetiredUsers();
        return _loyaltyPersonalizedGreetingsManager.LoadGreetingsToCacheIfNeeded();
    }

    public void OnPlayTap()
    {
        AppAnalytics.Firebase.NewYearGamePlay(NewYearGamePlayPosition.Home, NewYearGamePlayType.Banner);
        _openNewYearGame.OnNext(Unit.Default);
    }

    /// <summary>
    /// Reloads the whole promotion set; the FIAS id only acts as the trigger.
    /// </summary>
    private Task OnRegionChange(string fiasId)
    {
        return LoadPromotions();
    }

    private Task OnStoreChange(Store _)
    {
        return LoadRecommendations();
    }

    /// <summary>
    /// Invoked by the orders child. A null list or one with no order awaiting payment shows a
    /// generic error snackbar.
    /// </summary>
    private async Task OpenPayment(List<OrderItemViewModel> orders)
    {
        var order = orders?
            .FirstOrDefault(o => o.AwaitingPayment);
        if (order == null)
        {
            _infoMessageService.ShowSnackbar("Произошла неизвестная ошибка", SnackbarImage.Error);
            return;
        }

        State = VisualState.InProgress;

        // The order is fetched again so payment opens only if the server still reports it awaiting
        // payment with a non-blank URL. Otherwise an expiry snackbar is shown, the orders are
        // reloaded and the loader is cleared.
        var orderResult = await _ordersService.GetOrderAsync(order.OrderId);
        if (orderResult.IsFailure
            || orderResult.Value.AwaitingPayment == false
            || string.IsNullOrWhiteSpace(orderResult.Value.PaymentUrl))
        {
            _infoMessageService.ShowSnackbar("Срок оплаты истек", SnackbarImage.Error, 5);
            OrdersHomeViewModel.ReloadCommand.Trigger();
            State = VisualState.Default;
            return;
        }

        State = VisualState.Default;

        // The payment parameter is built from the fresh URL returned by the server and the order
        // id taken from the list item.
        OpenPaymentCommand.Trigger(_paymentUrlHelper.GetParameter(orderResult.Value.PaymentUrl, order.OrderId.ToString()));
    }

    /// <summary>
    /// Both interface members return ScreenName, so base events and screen events report the same
    /// name.
    /// </summary>
    string IYandexMetricaScreenViewModel.ScreenNameForBaseEvents => ScreenName;
    string IYandexMetricaScreenViewModel.ScreenName => ScreenName;
}
