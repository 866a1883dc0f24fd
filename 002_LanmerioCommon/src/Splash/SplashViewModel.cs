/*
 * Splash screen model. On Start it runs app initialization and loyalty card loading in parallel,
 * then turns the initializer's result into a visual state, error texts and at most one navigation
 * signal. Before navigating, it tells the view to cache or uncache the custom splash animation.
 * That choice depends on the admin config flag and on an authorized user with a non-blank
 * animation key. Retry clicks go through a debouncing pipeline into an app restart.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.Splash;

public class SplashViewModel : ScreenViewModel, IYandexMetricaScreenViewModel
{
    private readonly Subject<Unit> _openMainScreen = new();
    private readonly Subject<Unit> _retryInput = new();
    private readonly Subject<Unit> _openQrCode = new();
    private readonly Subject<Unit> _openSafeEntranceScreen = new();
    private readonly Subject<Unit> _openAskForExtraSafeScreen = new();
    /// <summary>
    /// Both animation streams carry CustomSplashAnimationUrl, which is the admin context's
    /// animation key.
    /// </summary>
    private readonly Subject<string> _cacheAnimation = new();
    private readonly Subject<string> _uncacheAnimation = new();

    private readonly IAdminContext _adminContext;
    private readonly IApplicationInitializer _applicationInitializer;
    private readonly IUserContext _userContext;
    private readonly IApplicationStateManager _applicationStateManager;
    private readonly IRestartService _restartService;
    private readonly ILoyaltyCardManager _loyaltyCardManager;

    private VisualState state;
    private ThemeHelper.ThemeEnum theme;
    /// <summary>
    /// These default texts remain until an initialization error supplies its own.
    /// </summary>
    private string errorTitle = "Упс! Что-то пошло не так.";
    private string errorMessage = "Небольшие технические проблемы, попробуйте обновить экран.";
    private string retryButtonText = "Повторить";
    private string qrCodeButtonText = "Показать карту лояльности";
    private string qrCode;

    public SplashViewModel(
        IAdminContext adminContext,
        IApplicationInitializer applicationInitializer,
        IUserContext userContext,
        IApplicationStateManager applicationStateManager,
        ILoyaltyCardManager loyaltyCardManager,
        IRestartService restartService)
    {
        _adminContext = adminContext;
        _loyaltyCardManager = loyaltyCardManager;
        _applicationInitializer = applicationInitializer;
        _userContext = userContext;
        _applicationStateManager = applicationStateManager;
        _restartService = restartService;

        // The subscription is made once, at construction, and is tied to CloseDisposable so that
        // it ends together with the screen.
        _retryInput.PerformDebouncingTask(Retry).Subscribe().AddTo(CloseDisposable);
    }

    public VisualState State
    {
        get => state;
        set
        {
            if (state == value)
            {
                return;
            }

            state = value;
            RaisePropertyChanged();
        }
    }

    public ThemeHelper.ThemeEnum Theme
    {
        get => theme;
        private set
        {
            if (theme == value)
            {
                return;
            }

            theme = value;
            RaisePropertyChanged();
        }
    }

    public string ErrorTitle
    {
        get => errorTitle;
        set
        {
            // Because the comparison ignores case, a new text that differs only in letter case is
            // not applied.
            if (string.Equals(errorTitle, value, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            errorTitle = value;
            RaisePropertyChanged();
        }
    }

    public string ErrorMessage
    {
        get => errorMessage;
        set
        {
            if (string.Equals(errorMessage, value, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            errorMessage = value;
            RaisePropertyChanged();
        }
    }

    public string RetryButtonText
    {
        get => retryButtonText;
        set
        {
            if (string.Equals(retryButtonText, value, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            retryButtonText = value;
            RaisePropertyChanged();
        }
    }

    public string QRCodeButtonText
    {
        get => qrCodeButtonText;
        set
        {
            if (string.Equals(qrCodeButtonText, value, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            qrCodeButtonText = value;
            RaisePropertyChanged();
        }
    }

    public string LoyaltyCardSubText => "На данном экране доступно только\nначисление баллов";
    public string LoyaltyCardSubTextForSmallDisplays => "Доступно только начисление баллов";

    public string QrCode
    {
        get => qrCode;
        private set
        {
            if (string.Equals(qrCode, value, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            qrCode = value;
            // IsQrCodeEmpty is raised along with QrCode because it is computed from it.
            RaisePropertyChanged(nameof(IsQrCodeEmpty));
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// This is evaluated on every read, and this class raises no change notification for it.
    /// </summary>
    public bool IsQRCodeButtonVisible => _userContext.Authorized && _userContext.Profile != null;

    public bool IsQrCodeEmpty => string.IsNullOrEmpty(QrCode);

    public IObservable<Unit> OpenMainScreenCommand => _openMainScreen;
    public IObservable<Unit> OpenQRCodeCommand => _openQrCode;
    public IObservable<Unit> OpenSafeEntranceScreenCommand => _openSafeEntranceScreen;
    public IObservable<Unit> OpenAskForExtraSafeScreenCommand => _openAskForExtraSafeScreen;
    public IObservable<string> CacheAnimationCommand => _cacheAnimation.Debounce();
    public IObservable<string> UncacheAnimationCommand => _uncacheAnimation.Debounce();

    public void OnRetryClick()
    {
        _retryInput.OnNext(Unit.Default);
    }

    public void OnQRCodeClick()
    {
        _openQrCode.OnNext(Unit.Default);
    }

    /// <summary>
    /// Both authorization and a non-blank key are required; InitializeApp adds the config flag on
    /// top of this.
    /// </summary>
    public bool IsCustomSplashAnimationEnabled => _userContext.Authorized &&
                                                  !string.IsNullOrWhiteSpace(_adminContext
                                                      .CustomSplashAnimationKey);

    public string CustomSplashAnimationUrl => _adminContext.CustomSplashAnimationKey;

    string IYandexMetricaScreenViewModel.ScreenNameForBaseEvents => string.Empty;

    string IYandexMetricaScreenViewModel.ScreenName => "noConnection";

    /// <summary>
    /// The navigation-away check answers Delayed, unlike the PIN screens, which answer Impossible.
    /// </summary>
    public override NavigationPossibilityType OnNavigateFrom() => NavigationPossibilityType.Delayed;

    public override async Task Start()
    {
        await base.Start();
        // Start finishes only after both tasks end. If either throws, the awaited WhenAll rethrows
        // after both have completed.
        await Task.WhenAll(new List<Task>
        {
            LoadQrCode(),
            InitializeApp(),
        });
    }

    private async Task LoadQrCode()
    {
        // On a failed result QrCode keeps its current value, which is null at first, so
        // IsQrCodeEmpty stays true.
        var qrCode = await _loyaltyCardManager.GetLoyaltyCard(CancellationToken.None, false, 15);
        if (qrCode.IsSuccess)
        {
            // A null code from a successful result is stored as an empty string.
            QrCode = qrCode.Value.QrCode ?? string.Empty;
        }
    }

    public enum VisualState
    {
        Default,
        Error,
        Maintenance,
        NoInternetConnection,
        /// <summary>
        /// None has the same value as Default, so setting State to None while it is Default raises
        /// nothing.
        /// </summary>
        None = Default,
    }

    /// <summary>
    /// The view's starting event is forwarded to the application state manager's OnResumed.
    /// </summary>
    public void OnApplicationStarting() => _applicationStateManager.OnResumed();

    private Task Retry()
    {
        _restartService.Restart();
        return Task.CompletedTask;
    }

    private async Task InitializeApp()
    {
        // The state shows Default while initialization is awaited and is replaced by the result's
        // state afterwards.
        State = VisualState.Default;
        var appInitializationResult = await _applicationInitializer.Initialize();
        // All three checks must pass to cache the animation. Otherwise uncache is sent, even when
        // the key is blank or null.
        if (_adminContext.AppConfigIsNotNull
            && _adminContext.AppConfig?.GameConfig?.CustomSplashAnimationEnabled == true
            && IsCustomSplashAnimationEnabled)
        {
            _cacheAnimation.OnNext(CustomSplashAnimationUrl);
        }
        else
        {
            _uncacheAnimation.OnNext(CustomSplashAnimationUrl);
        }

        // The state and error texts are set before navigation, so they are in place when a
        // navigation signal fires.
        State = appInitializationResult.SplashScreenState;
        SetupErrorIfNeeded(appInitializationResult);
        NavigateAfterInit(appInitializationResult.SplashScreenNextNavigation);
    }

    private void SetupErrorIfNeeded(AppInitializationResult appInitializationResult)
    {
        // Without an error, the previous texts are left unchanged.
        if (!appInitializationResult.HasError)
        {
            return;
        }

        ErrorTitle = appInitializationResult.InitError.Title;
        ErrorMessage = appInitializationResult.InitError.Message;
        RetryButtonText = appInitializationResult.InitError.RetryButtonText;
    }

    private void NavigateAfterInit(SplashScreenNextNavigation splashScreenNextNavigation)
    {
        switch (splashScreenNextNavigation)
        {
            case SplashScreenNextNavigation.MainScreen:
                _openMainScreen.OnNext(Unit.Default);
                break;

            case SplashScreenNextNavigation.AskForExtraSafe:
                _openAskForExtraSafeScreen.OnNext(Unit.Default);
                break;

            case SplashScreenNextNavigation.SafeEntrance:
                _openSafeEntranceScreen.OnNext(Unit.Default);
                break;

            // None sends no signal, so the splash keeps showing whatever state the result set.
            case SplashScreenNextNavigation.None:
                break;

            // An unlisted navigation value throws from InitializeApp, which surfaces through
            // Start's WhenAll.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
