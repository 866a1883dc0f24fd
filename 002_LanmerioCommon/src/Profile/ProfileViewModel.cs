/*
 * Backs the profile screen by exposing fixed labels, visibility flags, counters and version text
 * for binding. Each button click becomes an emission on a private subject, a UICommand trigger, an
 * analytics event or a service call, and the navigation subjects reach the view through
 * Debounce(300), so navigation is left to subscribers. Start loads cashback and info pages, sets
 * section visibility, and attaches chat and wait-list count handlers that CloseDisposable later
 * detaches. OnResumed refreshes the counts and per-visit flags each time the screen reappears. The
 * version label also works as a hidden control: ten taps open the developer menu, and holding it
 * sends logs.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cashback.Cache;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Drive;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.Profile.WaitList;
using Lanmerio.Common.SupportChat;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using EBind;

namespace Lanmerio.Common.Profile;

public sealed class ProfileViewModel : ScreenViewModel
{
    /// <summary>
    /// Base text of the failure snackbar in SendLogs; when the log service returns a non-empty
    /// error message, that message is appended on a new line.
    /// </summary>
    private const string _errorMessage = "Не удалось отправить логи, повторите попытку";
    /// <summary>
    /// Number of seconds the version label must stay pressed before the background task started in
    /// OnVersionDown requests a log upload.
    /// </summary>
    public const int VersionLongPressDuration = 5;

    private readonly IEcomContext _ecomContext;
    private readonly IUserContext _userContext;
    private readonly IAdminContext _adminContext;
    private readonly IInfoMessageService _infoMessageService;
    private readonly ILogService _logService;
    private readonly IInfoPagesRepository _infoPagesRepository;
    private readonly ICashbackCacheService _cashbackCacheService;
    private readonly ILoginManager _loginManager;
    private readonly INavigationService _navigationService;
    private readonly ICarsRepository _carsRepository;
    private readonly SupportChatMessageManager _supportChatMessageManager;
    private readonly WaitListProducts _waitListProducts;

    /// <summary>
    /// Each click handler pushes into one of these subjects, and the matching public observable
    /// re-exposes it through Debounce(300); _sendLogs instead feeds the PerformDebouncingTask
    /// pipeline built in the constructor, which runs SendLogs.
    /// </summary>
    private readonly Subject<Unit> _navigateToUserData = new();
    private readonly Subject<Unit> _navigateToUserOrders = new();
    private readonly Subject<Unit> _navigateToUserFavorites = new();
    private readonly Subject<Unit> _navigateToUserWaitList = new();
    private readonly Subject<Unit> _navigateToUserCars = new();
    private readonly Subject<Unit> _navigateToAutoOnboarding = new();
    private readonly Subject<bool> _navigateToSocialStatus = new();
    private readonly Subject<Unit> _navigateToUserAddresses = new();
    private readonly Subject<Unit> _navigateToUserCards = new();
    private readonly Subject<Unit> _navigateToUserSubscriptions = new();
    private readonly Subject<Unit> _navigateToLanmerioPay = new();
    private readonly Subject<Unit> _navigateToStores = new();
    private readonly Subject<InfoPageIntermediateViewModel.Parameter> _navigateToInfoPages = new();
    private readonly Subject<FAQViewModel.Parameter> _navigateToFAQ = new();
    private readonly Subject<Unit> _navigateToTutorials = new();
    private readonly Subject<Unit> _navigateToDevMenu = new();
    private readonly Subject<Unit> _navigateToSafeEntrance = new();
    private readonly Subject<Unit> _sendLogs = new();

    /// <summary>
    /// Preferences key that records that the car onboarding was emitted; once it is stored as true,
    /// OnUserCarsClick skips the onboarding on every later call.
    /// </summary>
    private const string IS_ONBOARDING_SHOWED_CACHE_KEY = "IS_ONBOARDING_SHOWED_CACHE_KEY ";

    /// <summary>
    /// Counts taps on the version label toward the developer menu; it resets on the tenth tap and
    /// on every OnResumed, so all ten taps must happen within one visit to the screen.
    /// </summary>
    private int _versionClickCount;

    /// <summary>
    /// A new source replaces this one on each OnVersionDown, and OnVersionUp cancels it; the delay
    /// task is started fire-and-forget and is held only in _versionTimerTask.
    /// </summary>
    private CancellationTokenSource _versionTimerTokenSource;
    private Task _versionTimerTask;

    /// <summary>
    /// Slugs of the info pages for each position, filled by LoadInfoPages and handed to
    /// OnNavigateToInfoPagesClick; an empty list hides the matching section.
    /// </summary>
    private List<string> _paymentAndDeliverySlugs = [];

    private List<string> _refundAndExchangeSlugs = [];

    private List<string> _documentsSlugs = [];

    public ProfileViewModel(
        IUserContext userContext,
        IEcomContext ecomContext,
        IAdminContext adminContext,
        IInfoMessageService infoMessageService,
        ILogService logService,
        ICarsRepository carsRepository,
        IInfoPagesRepository infoPagesRepository,
        ICashbackCacheService cashbackCacheService,
        ILoginManager loginManager,
        INavigationService navigationService,
        SupportChatMessageManager supportChatMessageManager,
        WaitListProducts waitListProducts)
    {
        _userContext = userContext;
        _adminContext = adminContext;
        _infoMessageService = infoMessageService;
        _logService = logService;
        _carsRepository = carsRepository;
        _ecomContext = ecomContext;
        _infoPagesRepository = infoPagesRepository;
        _cashbackCacheService = cashbackCacheService;
        _loginManager = loginManager;
        _navigationService = navigationService;
        _supportChatMessageManager = supportChatMessageManager;
        _waitListProducts = waitListProducts;

        // The client-number text is built once here from the current profile; a null profile
        // leaves the number part empty after the colon.
        UserMuid = $"Номер клиента: {_userContext.Profile?.MagentoAccountId}";
        // StartWith emits the current profile immediately, so both notifications fire once at
        // construction and again on every later Profile change; CloseDisposable disposes the
        // subscription.
        _userContext
            .OnPropertyChanges(x => x.Profile)
            .StartWith(_userContext.Profile)
            .Subscribe(profile =>
            {
                RaisePropertyChanged(nameof(UserMuid));
                RaisePropertyChanged(nameof(UserName));
            })
            .AddTo(CloseDisposable);
        // Log-send requests go through PerformDebouncingTask, which runs SendLogs; Subscribe with
        // no handler only activates the pipeline.
        _sendLogs
            .PerformDebouncingTask(SendLogs)
            .Subscribe()
            .AddTo(CloseDisposable);
    }

    /// <summary>
    /// Busy state of the screen: InProgress while Start, LoadInfoPages or SendLogs work, and
    /// Default afterwards; the equality check suppresses PropertyChanged when the value is
    /// unchanged.
    /// </summary>
    public VisualState State
    {
        get => field;
        set
        {
            if (field == value)
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    }

    public string? ErrorTitle
    {
        get => field;
        private set
        {
            if (string.Equals(field, value, StringComparison.Ordinal))
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    } = "";

    public string? ErrorMessage
    {
        get => field;
        private set
        {
            if (string.Equals(field, value, StringComparison.Ordinal))
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    } = "";

    public string UnauthorizedUserLabelText => "Авторизуйтесь\nили зарегистрируйтесь";
    public string AuthorizeButtonText => "Авторизация";

    public string UserDataText => "Мои данные";

    public string UserOrdersText => "Мои заказы";

    public string UserFavoritesText => "Избранное";

    public string UserWaitListText => "Лист ожидания";

    public string UserGiftCardsText =>  "Подарочные карты";

    public string SalesAndNewsText => "Акции и новости";

    public string UserCarsText => "Мои автомобили";

    public string SocialStatusText => "Социальный Статус";

    public string LoyaltyPurchaseHistoryText => "Мои покупки";

    public string UserAddressesText => "Адреса доставки";

    public string UserCardsText => "Мои карты";

    public string LanmerioPayText => "АШАН Pay";

    public string AboutStoresText => "Магазины рядом";

    public string AboutDeliveryText => "Доставка и оплата";

    public string AboutRefundText => "Обмен и возврат товаров";

    public string AboutVacancyText => "Вакансии АШАН";

    public string HelpSectionHeaderText => "Помощь";

    public string HelpFAQText => "Вопросы и ответы";

    public string HelpTutorialsText => "Обучающие инструкции";

    public string FeedbackSectionHeaderText => "Связаться с нами";

    public string FeedbackChatText => "Написать";

    public string FeedbackCallText => "Позвонить";

    public string DocumentsText => "Документы";

    public string SafeEntranceText => "Безопасный вход";

    /// <summary>
    /// Like the other flags, this one changes only through its private setter, which raises
    /// PropertyChanged only on a real change.
    /// </summary>
    public bool IsPaymentAndDeliveryVisible
    {
        get => field;
        private set
        {
            if (field == value)
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    }

    public bool IsCarsViewVisible
    {
        get => field;
        private set
        {
            if (field == value)
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    }

    public bool IsSocialStatusViewVisible
    {
        get => field;
        private set
        {
            if (field == value)
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    }

    public bool IsRefundAndExchangeVisible
    {
        get => field;
        private set
        {
            if (field == value)
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    }

    public bool IsDocumentsVisible
    {
        get => field;
        private set
        {
            if (field == value)
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    }

    public bool IsGiftCardsVisible
    {
        get => field;
        private set
        {
            if (field == value)
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Read from the admin config on every access; a missing config yields false, so the chat is
    /// treated as disabled.
    /// </summary>
    public bool IsChatEnabled =>
        _adminContext.AppConfig?.IsChatEnabled ?? false;

    public bool IsLanmerioPayVisible
    {
        get => field;
        private set
        {
            if (field == value)
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    }
    /// <summary>
    /// Joined from first and last name on every read; with no profile both parts are empty, so the
    /// result is a single space rather than null.
    /// </summary>
    public string? UserName => $"{_userContext.Profile?.FirstName} {_userContext.Profile?.LastName}";

    /// <summary>
    /// Android shows the version first and the build in parentheses, and other platforms reverse
    /// them; with version "1.2" and build "345", Android gives "Версия 1.2 (345)" and others give
    /// "Версия 345 (1.2)".
    /// </summary>
    public string AppVersion
    {
        get => field;
        private set
        {
            if (string.Equals(field, value, StringComparison.Ordinal))
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    } = DeviceInfo.Platform == DevicePlatform.Android
        ? $"Версия {AppInfo.VersionString} ({AppInfo.BuildString})"
        : $"Версия {AppInfo.BuildString} ({AppInfo.VersionString})";

    [SuppressMessage("ReSharper", "StringLiteralTypo")]
    public string? UserMuid
    {
        get => field;
        private set
        {
            if (string.Equals(field, value, StringComparison.Ordinal))
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Set by UpdateAllCountIcons on resume, and on the main thread by the chat manager's event
    /// handler that Start attaches.
    /// </summary>
    public int UnreadMessageCount
    {
        get => field;
        private set
        {
            if (field == value)
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Set by UpdateAllCountIcons on resume, and on the main thread by the wait-list event handler
    /// that Start attaches.
    /// </summary>
    public int ProductsCountInWaitList
    {
        get => field;
        private set
        {
            if (field == value)
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Each read of an expression-bodied command calls Debounce(300) again and returns a new
    /// observable over the same subject.
    /// </summary>
    public IObservable<Unit> NavigateToUserDataCommand =>
        _navigateToUserData
            .Debounce(300);

    public IObservable<Unit> NavigateToUserOrdersCommand =>
        _navigateToUserOrders
            .Debounce(300);

    public IObservable<Unit> NavigateToUserFavoritesCommand =>
        _navigateToUserFavorites
            .Debounce(300);

    public IObservable<Unit> NavigateToUserWaitListCommand =>
        _navigateToUserWaitList
            .Debounce(300);


    public UICommand NavigateToGiftCardsCommand
    {
        get => field;
        private set
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    } = new();

    public IObservable<Unit> NavigateToUserCarsCommand =>
        _navigateToUserCars
            .Debounce(300);

    public IObservable<Unit> NavigateToAutoOnboardingCommand =>
        _navigateToAutoOnboarding
            .Debounce(300);

    public IObservable<bool> NavigateToSocialStatusCommand =>
        _navigateToSocialStatus
            .Debounce(300);
    /// <summary>
    /// Created once with an empty MyPurchasesViewModel.Parameter; OnPurchaseHistoryClick triggers
    /// it without arguments.
    /// </summary>
    public UICommand<MyPurchasesViewModel.Parameter> NavigateToPurchaseHistoryCommand { get; } = new(new MyPurchasesViewModel.Parameter());

    public IObservable<Unit> NavigateToUserAddressesCommand =>
        _navigateToUserAddresses
            .Debounce(300);

    public IObservable<Unit> NavigateToUserCardsCommand =>
        _navigateToUserCards
            .Debounce(300);

    public IObservable<Unit> NavigateToUserSubscriptionsCommand =>
        _navigateToUserSubscriptions
            .Debounce(300);

    public IObservable<Unit> NavigateToLanmerioPayCommand =>
        _navigateToLanmerioPay
            .Debounce(300);

    public IObservable<Unit> NavigateToStoresCommand =>
        _navigateToStores
            .Debounce(300);

    public IObservable<InfoPageIntermediateViewModel.Parameter> NavigateToInfoPagesCommand =>
        _navigateToInfoPages
            .Debounce(300);

    /// <summary>
    /// Unlike the other command properties, this one has a public setter; OnNavigateToVacancy
    /// triggers it with the Vacancy info type.
    /// </summary>
    public UICommand<InfoPageViewModel.Parameter> NavigateToInfoPageCommand
    {
        get => field;
        set
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    } = new();

    public UICommand NavigateToSalesAndNewsCommand
    {
        get => field;
        private set
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            RaisePropertyChanged();
        }
    } = new();

    public IObservable<FAQViewModel.Parameter> NavigateToFAQCommand =>
        _navigateToFAQ
            .Debounce(300);

    public IObservable<Unit> NavigateToTutorialsCommand =>
        _navigateToTutorials
            .Debounce(300);

    public IObservable<Unit> NavigateToDevMenuCommand =>
        _navigateToDevMenu
            .Debounce(300);

    public IObservable<Unit> NavigateToSafeEntranceCommand =>
        _navigateToSafeEntrance
            .Debounce(300);

    public UICommand NavigateToChatCommand { get; } = new();

    public void OnModifyClick()
    {
        _navigateToUserData.OnNext(Unit.Default);
    }

    public void OnUserOrdersClick()
    {
        _navigateToUserOrders.OnNext(Unit.Default);
    }

    public void OnUserFavoritesClick()
    {
        _navigateToUserFavorites.OnNext(Unit.Default);
    }

    public void OnUserWaitListClick()
    {
        _navigateToUserWaitList.OnNext(Unit.Default);
    }

    /// <summary>
    /// The onboarding is emitted only when it has not been shown yet, the active store has no car
    /// pickup, and the user has no cars. For example, on a first tap with zero cars at a store
    /// without pickup, both onboarding and cars emit and the flag is stored; a second tap emits
    /// only cars.
    /// </summary>
    public void OnUserCarsClick()
    {
        if (!Preferences.Get(IS_ONBOARDING_SHOWED_CACHE_KEY, false) && !_ecomContext.ActiveStore.HasCarPickup &&
            _carsRepository.Cars.Count == 0)
        {
            Preferences.Set(IS_ONBOARDING_SHOWED_CACHE_KEY, true);
            _navigateToAutoOnboarding.OnNext(Unit.Default);
        }

        _navigateToUserCars.OnNext(Unit.Default);
    }

    public void OnPurchaseHistoryClick()
    {
        // Records the analytics event before triggering the command, so the click is logged even
        // if the trigger does nothing.
        AppAnalytics.Firebase.ButtonClick("auth_purchase_history");
        NavigateToPurchaseHistoryCommand.Trigger();
    }

    public void OnUserAddressesClick()
    {
        // Only shows the info service's not-implemented message; no navigation is emitted here.
        _infoMessageService.ShowNotImplementedMessage();
    }

    public void OnUserCardsClick()
    {
        _navigateToUserCards.OnNext(Unit.Default);
    }
    
    public void OnUserSubscriptionsClick()
    {
        _navigateToUserSubscriptions.OnNext(Unit.Default);
    }

    public void OnLanmerioPayClick()
    {
        _navigateToLanmerioPay.OnNext(Unit.Default);
    }

    public void OnStoresClick()
    {
        AppAnalytics.Firebase.ButtonClick("info_stores");
        _navigateToStores.OnNext(Unit.Default);
    }

    public void OnFAQClick()
    {
        AppAnalytics.Firebase.ButtonClick("info_faq");
        // Employees get the employee FAQ; a missing profile compares as not true and falls through
        // to the default FAQ.
        if (_userContext.Profile?.IsLanmerioEmployee == true)
        {
            _navigateToFAQ.OnNext(new FAQViewModel.Parameter(FAQType.Employees));
        }
        else
        {
            _navigateToFAQ.OnNext(new FAQViewModel.Parameter(FAQType.Default));
        }
    }

    public void OnTutorialsClick()
    {
        AppAnalytics.Firebase.ButtonClick("info_instructions");
        _navigateToTutorials.OnNext(Unit.Default);
    }

    public void OnNavigateToPaymentAndDelivery()
    {
        AppAnalytics.Firebase.ButtonClick("info_dostavka_oplata");
        // Passes the slug list that LoadInfoPages collected for this position; if loading failed
        // the list is empty and the section is hidden anyway.
        OnNavigateToInfoPagesClick(InfoPagePosition.PaymentDelivery, _paymentAndDeliverySlugs);
    }

    public void OnNavigateToExchangeAndRefund()
    {
        AppAnalytics.Firebase.ButtonClick("info_obmen_vozvrat");
        OnNavigateToInfoPagesClick(InfoPagePosition.RefundExchange, _refundAndExchangeSlugs);
    }

    public void OnNavigateToVacancy()
    {
        NavigateToInfoPageCommand.Trigger(new InfoPageViewModel.Parameter(InfoType.Vacancy));
    }

    public void OnNavigateToDocuments()
    {
        AppAnalytics.Firebase.ButtonClick("info_documents");
        OnNavigateToInfoPagesClick(InfoPagePosition.Documents, _documentsSlugs);
    }

    /// <summary>
    /// Taps one to nine only increment the counter. The tenth tap resets it to zero and emits the
    /// developer-menu navigation, so twenty consecutive taps open it twice.
    /// </summary>
    public void OnVersionClick()
    {
        _versionClickCount += 1;

        if (_versionClickCount < 10)
        {
            return;
        }

        _versionClickCount = 0;
        _navigateToDevMenu.OnNext(Unit.Default);
    }

    public void OnVersionDown()
    {
        // A fresh source per press, with its token captured locally, means cancelling it in
        // OnVersionUp affects only the task started by this press.
        _versionTimerTokenSource = new CancellationTokenSource();
        var token = _versionTimerTokenSource.Token;
        _versionTimerTask = Task.Run(async () =>
        {
            try
            {
                // The delay is not given the token, so it always runs the full duration;
                // cancellation takes effect only through the check that follows it.
                await Task.Delay(TimeSpan.FromSeconds(VersionLongPressDuration));
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // The label was still held after the full duration, so a log send is requested
                // through the debouncing pipeline.
                _sendLogs.OnNext(Unit.Default);
            }
            catch (TaskCanceledException)
            {
            }
        }, token);
        // Started without awaiting; SafeFireAndForget handles faults of the task instead of
        // leaving them unobserved.
        _versionTimerTask.SafeFireAndForget();
    }

    public void OnVersionUp()
    {
        // Releasing the label cancels any pending long-press task and also counts as one tap
        // toward the developer menu.
        _versionTimerTokenSource?.Cancel();
        OnVersionClick();
    }

    /// <summary>
    /// Requests a log send directly, going through the same debouncing pipeline as the timer path.
    /// </summary>
    public void OnVersionLongPress()
    {
        _sendLogs.OnNext(Unit.Default);
    }

    public void OnSocialStatusClick()
    {
        AppAnalytics.Firebase.ButtonClick("auth_social_status");
        // A missing profile counts as unconfirmed, so the subscriber receives false.
        var confirmed = _userContext.Profile?.IsConfirmedSocialStatus == true;
        _navigateToSocialStatus.OnNext(confirmed);
    }

    public void OnFeedbackCallClick()
    {
        AppAnalytics.Firebase.ButtonClick("info_call");
        _navigationService.CallToLanmerioSupport();
    }

    public void OnFeedbackChatClick()
    {
        NavigateToChatCommand.Trigger();
    }

    /// <summary>
    /// The order matters: the cashback cache is updated before its balance is read, and the info
    /// pages are loaded before the final state is set. The count event handlers are attached only
    /// after these awaits; counts that change earlier are picked up by UpdateAllCountIcons on
    /// resume.
    /// </summary>
    public override async Task Start()
    {
        State = VisualState.InProgress;
        await base.Start();
        await _cashbackCacheService.UpdateOrCacheAsync();
        // GetValueOrDefault turns a missing balance into zero, so the pay entry is shown only for
        // a non-zero balance.
        IsLanmerioPayVisible = _cashbackCacheService.CashbackBalance.GetValueOrDefault() != 0;
        // A missing admin config hides the gift-cards entry.
        IsGiftCardsVisible = _adminContext.AppConfig?.GiftCardsEnabled ?? false;
        // LoadInfoPages sets State to InProgress and then back to Default by itself; the Default
        // assignment at the end of Start repeats that.
        await LoadInfoPages();
        // Clears the login manager's ShouldNavigateToProfile flag once the profile screen has
        // started.
        _loginManager.ShouldNavigateToProfile = false;
        // The handlers may run off the UI thread, so each count update is posted to the main
        // thread; the unsubscribe delegate is registered with CloseDisposable so closing the
        // screen detaches it.
        _supportChatMessageManager.OnUnreadMessagesCountChanged += new DisposableDelegate<EventHandler<int>>(
                (o, e) => MainThread.BeginInvokeOnMainThread(() => UnreadMessageCount = e),
                eh => _supportChatMessageManager.OnUnreadMessagesCountChanged -= eh)
            .AddTo(CloseDisposable);
        _waitListProducts.OnProductsCountInWaitListChanged += new DisposableDelegate<EventHandler<int>>(
                (o, e) => MainThread.BeginInvokeOnMainThread(() => ProductsCountInWaitList = e),
                eh => _waitListProducts.OnProductsCountInWaitListChanged -= eh)
            .AddTo(CloseDisposable);
        State = VisualState.Default;
    }

    /// <summary>
    /// Runs on every return to the screen, unlike Start; it resets the version tap counter and
    /// recomputes the cars and social-status visibility from the current store and profile.
    /// </summary>
    public override async Task OnResumed()
    {
        await base.OnResumed();
        // Fire-n-forget
        UpdateAllCountIcons().SafeFireAndForget();
        // Writes a user-action log entry each time the profile screen is opened.
        _logService.LogInfo($"ProfileViewModel", "Открыт экран профиля", LogType.UserAction, SystemType.MobileApp);
        _versionClickCount = 0;
        AppAnalytics.Firebase.Screen("profile_auth", "Профиль");
        // The cars entry is shown only when the active store offers car pickup.
        IsCarsViewVisible = _ecomContext.ActiveStore.HasCarPickup;
        // A missing profile hides the social status view.
        IsSocialStatusViewVisible = _userContext.Profile is { IsLanmerioEmployee: false };
    }

    public void OnEmailClientsNotFound()
    {
        _infoMessageService.ShowSnackbar("Почтовые клиенты не найдены.", SnackbarImage.Error);
    }

    public void OnNavigateToSafeEntranceClick()
    {
        _navigateToSafeEntrance.OnNext(Unit.Default);
    }

    /// <summary>
    /// Shows exactly one snackbar per run: failure with the server message, failure without it, or
    /// success. State is set back to Default after any of them.
    /// </summary>
    private async Task SendLogs()
    {
        State = VisualState.InProgress;

        Result<Unit, DomainError> result = await _logService.SendLogs();

        if (result.IsFailure)
        {
            // Result.Error may be null or carry an empty message; in both cases only the base
            // failure text is shown.
            if (!string.IsNullOrEmpty(result.Error?.Message))
            {
                _infoMessageService.ShowSnackbar(_errorMessage + $"\nОтвет: {result.Error.Message}",
                    SnackbarImage.Error);
            }
            else
            {
                // string.Format with no arguments returns _errorMessage unchanged, since the text
                // contains no braces.
                _infoMessageService.ShowSnackbar(string.Format(_errorMessage), SnackbarImage.Error);
            }
        }
        else
        {
            _infoMessageService.ShowSnackbar("Логи успешно отправлены", SnackbarImage.Success);
        }

        State = VisualState.Default;
    }

    /// <summary>
    /// Splits the loaded pages by Position into the three slug lists and shows a section only when
    /// its list is non-empty. For example, pages Documents a, Documents b and PaymentDelivery c
    /// give Documents [a, b] and PaymentDelivery [c], while RefundExchange stays hidden.
    /// </summary>
    private async Task LoadInfoPages()
    {
        State = VisualState.InProgress;

        var infoPageScreen =
            await _infoPagesRepository.InfoPages();

        // If loading fails, all three info sections are hidden and the state returns to Default
        // before leaving.
        if (infoPageScreen.IsFailure)
        {
            IsDocumentsVisible = false;
            IsPaymentAndDeliveryVisible = false;
            IsRefundAndExchangeVisible = false;
            State = VisualState.Default;
            return;
        }

        _documentsSlugs.AddRange(infoPageScreen.Value.Where(x => x.Position == InfoPagePosition.Documents)
            .Select(x => x.Slug));
        _paymentAndDeliverySlugs.AddRange(infoPageScreen.Value.Where(x => x.Position == InfoPagePosition.PaymentDelivery)
            .Select(x => x.Slug));
        _refundAndExchangeSlugs.AddRange(infoPageScreen.Value.Where(x => x.Position == InfoPagePosition.RefundExchange)
            .Select(x => x.Slug));

        IsDocumentsVisible = _documentsSlugs.Any();
        IsPaymentAndDeliveryVisible = _paymentAndDeliverySlugs.Any();
        IsRefundAndExchangeVisible = _refundAndExchangeSlugs.Any();

        State = VisualState.Default;
    }

    /// <summary>
    /// Called fire-and-forget from OnResumed; Task.Yield returns control to the caller before the
    /// unread count is requested.
    /// </summary>
    async Task UpdateAllCountIcons()
    {
        // Необходимо для нормальной загрузки экрана
        await Task.Yield();

        var result = await _supportChatMessageManager.GetUnreadMessageCount();

        // A null result or a failed request shows zero unread messages instead of keeping the
        // previous value.
        UnreadMessageCount = result is { IsSuccess: true } ? result.Value : 0;

        // Copies the wait-list product count that _waitListProducts already holds; no request is
        // made here.
        ProductsCountInWaitList = _waitListProducts.ProductsCountInWaitList;
    }

    /// <summary>
    /// Builds the intermediate info-page parameter from the slug list and a category title that
    /// InfoPagesConverter derives from the position.
    /// </summary>
    void OnNavigateToInfoPagesClick(InfoPagePosition position, List<string> slugs)
    {
        _navigateToInfoPages.OnNext(new InfoPageIntermediateViewModel.Parameter(slugs,
            InfoPagesConverter.PositionToCategoryTitle(position)));
    }

    /// <summary>
    /// Drives the screen's visual state; Unauthorized and Authorized are values of the enum but are
    /// not assigned in this class.
    /// </summary>
    public enum VisualState
    {
        Default,
        InProgress,
        Unauthorized,
        /// <summary>
        /// Authorized shares Default's underlying value 0, so the two compare equal and setting one
        /// after the other raises no PropertyChanged.
        /// </summary>
        Authorized = Default
    }
}
