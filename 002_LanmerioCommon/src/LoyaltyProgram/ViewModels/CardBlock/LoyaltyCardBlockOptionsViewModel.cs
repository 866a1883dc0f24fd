/*
 * Drives the card-block popup. Button taps push into subjects that Start subscribes to through
 * PerformDebouncingTask, and those subscriptions are tied to CloseDisposable. The block path asks
 * for confirmation, calls the card manager and shows progress or error through State. On success
 * it shows a dialog, closes the screen, waits, and logs out twice through the interactor before
 * calling the logout service. The reissue path asks for confirmation and then emits a navigation
 * parameter for the reattach screen.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Interactors;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.CardBlock;

public class LoyaltyCardBlockOptionsViewModel : ScreenViewModel
{
    private readonly ILoyaltyCardManager _loyaltyCardManager;
    private readonly IInfoMessageService _infoMessageService;
    private readonly IUserContext _userContext;
    private readonly ILoyaltyManager _loyaltyManager;
    private readonly ILogoutService _logoutService;
    private readonly LogoutInteractor _logoutInteractor;
    private readonly UrlNavigationHandler _urlNavigationHandler;

    /// <summary>
    /// Emitted once after a successful block so the view closes before logout starts.
    /// </summary>
    private readonly Subject<Unit> _closeSubject = new();
    /// <summary>
    /// Exposed only through the debounced GoToReattachPlasticCommand.
    /// </summary>
    private readonly Subject<LoyaltyCardReattachPlasticCardNavigationParameter> _navigateToReattach = new();
    /// <summary>
    /// Tap signals. They are processed only after Start subscribes; a Subject does not replay, so
    /// taps sent earlier are lost.
    /// </summary>
    private readonly Subject<Unit> _blockSubject = new();
    private readonly Subject<Unit> _blockReissueSubject = new();

    /// <summary>
    /// Starts at Default. It moves to InProgress during blocking and to Error on failure.
    /// </summary>
    private VisualState _state = VisualState.Default;

    // --- CONSTRUCTOR --- //
    public LoyaltyCardBlockOptionsViewModel(
        ILoyaltyCardManager loyaltyCardManager,
        IInfoMessageService infoMessageService,
        IUserContext userContext,
        ILogoutService logoutService,
        LogoutInteractor logoutInteractor,
        ILoyaltyManager loyaltyManager,
        UrlNavigationHandler urlNavigationHandler)
    {
        _loyaltyCardManager = loyaltyCardManager;
        _infoMessageService = infoMessageService;
        _userContext = userContext;
        _logoutService = logoutService;
        _logoutInteractor = logoutInteractor;
        _loyaltyManager = loyaltyManager;
        _urlNavigationHandler = urlNavigationHandler;
    }

    // --- PROPERTIES --- //
    public VisualState State
    {
        get => _state;
        private set
        {
            // An unchanged value raises no notification.
            if (_state == value) return;
            _state = value;
            RaisePropertyChanged();
        }
    }

    public IObservable<Unit> CloseCommand => _closeSubject;

    public string ScreenTitle => "Блокировка карты";
    public string ErrorTitle => "Заблокировать карту";
    public string ConnectionErrorText => _loyaltyManager.ConnectionErrorText;
    public string ConnectionErrorImage => _loyaltyManager.ConnectionErrorImage;
    public string PerformBlockButtonText => "Заблокировать карту";
    public string PerformBlockAndReissueButtonText => "Заблокировать и создать новую";
    /// <summary>
    /// Read from the user context on each access. The reissue path raises a notification for it.
    /// </summary>
    private LoyaltyCardEntity LoyaltyCard => _userContext.LoyaltyCard;

    public IObservable<LoyaltyCardReattachPlasticCardNavigationParameter> GoToReattachPlasticCardCommand =>
        _navigateToReattach.Debounce(300);

    public override async Task Start()
    {
        // Base startup runs before the tap subscriptions are attached.
        await base.Start();
        
        // Adding the subscription to CloseDisposable ends tap handling when the screen's
        // disposables are released.
        _blockSubject
            .PerformDebouncingTask(OnPerformBlockButtonSelectedAsync)
            .Subscribe()
            .AddTo(CloseDisposable);
        
        _blockReissueSubject
            .PerformDebouncingTask(OnPerformBlockAndReissueButtonSelectedAsync)
            .Subscribe()
            .AddTo(CloseDisposable);
    }
    
    // --- COMMANDS --- //
    public void OnPerformBlockButtonSelected()
    {
        // Analytics is logged on every tap, before any confirmation.
        AppAnalytics.Firebase.ButtonClick("loyality_block_card_popup_tap_on_block");
        _blockSubject.OnNext(Unit.Default);
    }

    public void OnPerformBlockAndReissueButtonSelected()
    {
        AppAnalytics.Firebase.ButtonClick("loyality_block_card_popup_tap_on_create_new");
        _blockReissueSubject.OnNext(Unit.Default);
    }

    private async Task OnPerformBlockButtonSelectedAsync()
    {
        var isConfirmed = await GetIsUserAgreedToBlockAsync();
        // Declining leaves State and the screen untouched.
        if (!isConfirmed) return;
        
        // State is set only after confirmation, so progress is not shown while the dialog is open.
        State = VisualState.InProgress;

        var blockResult = await _loyaltyCardManager.BlockCardAsync();
        if (blockResult.IsFailure)
        {
            // On failure the screen stays open in the Error state with a snackbar, and no logout
            // happens.
            ShowCardBlockError();
            State = VisualState.Error;
            return;
        }
        
        // Progress is cleared before the success dialog. The dialog is awaited, so closing waits
        // until the user dismisses it.
        State = VisualState.Default;
        await ShowCardBlockedMessageAsync();

        _closeSubject.OnNext(Unit.Default);
        // The screen is closed first, then 2000 ms pass before logout begins.
        await Task.Delay(2000);

        // Logout runs with true and then with false. Each result is handled separately, so a
        // failed first call does not stop the second.
        var logoutResult = await _logoutInteractor.Logout(true);
        ProcessLogoutResult(logoutResult);
        logoutResult = await _logoutInteractor.Logout(false);
        ProcessLogoutResult(logoutResult);

        // The logout service runs whatever the interactor results were.
        _logoutService.Logout();
    }

    private async Task OnPerformBlockAndReissueButtonSelectedAsync()
    {
        var isConfirmed = await GetIsUserAgreedToReissueAsync();
        if (!isConfirmed) return;

        // No block request is sent on this path. Confirmation only emits ReattachVirtual to the
        // reattach screen.
        _navigateToReattach.OnNext(new LoyaltyCardReattachPlasticCardNavigationParameter()
        {
            ReattachType = LoyaltyCardReattachType.ReattachVirtual,
        });
        
        // Notifies the view that LoyaltyCard may need rereading.
        RaisePropertyChanged(nameof(LoyaltyCard));
    }

    #region Private

    private Task<bool> GetIsUserAgreedToBlockAsync()
    {
        return GetIsUserAgreedToPerformAnActionAsync(
            "Уверены, что хотите заблокировать карту?",
            "Если вы заблокируете карту - вы не сможете пользоваться приложением: программой лояльности, доставкой, самостоятельным сканированием. Мы сохраним ваши данные и будем ждать возвращения");
    }

    private Task<bool> GetIsUserAgreedToReissueAsync()
    {
        return GetIsUserAgreedToPerformAnActionAsync(
            "Уверены, что хотите заблокировать текущую карту и создать новую?",
            "Ваши баллы мы сохраним и перенесем на счет новой карты АШАН");
    }

    private void ShowCardBlockError()
    {
        _infoMessageService.ShowSnackbar(
            "Произошла ошибка во время блокировки карты.",
            SnackbarImage.Error);
    }

    /// <summary>
    /// Shows a two-button dialog and reports agreement only for the positive button.
    /// </summary>
    private async Task<bool> GetIsUserAgreedToPerformAnActionAsync(string title, string message)
    {
        var alertResult = await _infoMessageService.ShowDialogAsync(
            title,
            message,
            new[]
            {
                new AlertButton
                {
                    Title = "Нет",
                    Type = ActionType.Negative
                },
                new AlertButton
                {
                    Title = "Да",
                    Type = ActionType.Positive
                }
            }
        );

        // A null dialog result counts as refusal, as does the negative button.
        return alertResult?.Type == ActionType.Positive;
    }

    private Task ShowCardBlockedMessageAsync()
    {
        // Screen analytics is logged before the success dialog appears.
        AppAnalytics.Firebase.Screen("loyality_card_successfully_blocked");

        return _infoMessageService.ShowDialogAsync(
            "Ваша карта успешно заблокирована.",
            string.Empty,
            new[]
            {
                new AlertButton
                {
                    Title = "OK",
                    Type = ActionType.Positive
                }
            });
    }

    private void ProcessLogoutResult(Result<Unit, DomainError> result)
    {
        // Every logout result resets State to Default. Only a failure shows the full-screen retry
        // error.
        State = VisualState.Default;
        if (result.IsFailure)
            _infoMessageService.ShowCommonError(FullscreenErrorType.Retry, true);
    }
    

    #endregion
    
    public void HandleLink(string url)
    {
        // Link handling is delegated entirely to the URL navigation handler.
        _urlNavigationHandler.HandleUrl(url);
    }
}
