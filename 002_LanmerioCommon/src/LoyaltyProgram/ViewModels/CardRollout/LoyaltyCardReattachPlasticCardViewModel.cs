/*
 * Lets the user enter a plastic loyalty card's number and CVC, then asks the card manager to block
 * and reissue the card with those values. The entered text, its validation and the resulting card
 * entity live in an AttachCardInfoViewModelComponent; this view model forwards them and raises
 * change notifications for the bound properties. Start must run before SignUp, because Start
 * creates the subscription that turns SignUp signals into SignUpAsync and captures the profile
 * that SignUpAsync checks. On success, balance and card data are refreshed, the entered card is
 * stored in the user context, and the navigation parameter is emitted for the success screen.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Errors;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Component;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.Interactors;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;

public class LoyaltyCardReattachPlasticCardViewModel : ScreenViewModel
{
    private readonly IUserContext _userContext;
    private readonly ILoyaltyCardManager _loyaltyCardManager;
    private readonly ILoyaltyManager _loyaltyManager;
    private readonly UrlNavigationHandler _urlNavigationHandler;

    /// <summary>
    /// Drives the screen's mode; all changes go through State, so bindings are notified only when
    /// the value actually changes.
    /// </summary>
    private VisualState _state = VisualState.Default;


    /// <summary>
    /// Snapshot of the user profile taken in Start; while it is null, SignUpAsync only resets State
    /// and returns.
    /// </summary>
    private ProfileModel? _profileModel;
    private LoyaltyCardReattachPlasticCardNavigationParameter _reattachNavigationParameter;
    /// <summary>
    /// Holds the entered number and CVC, their validation results and the card entity stored after
    /// a successful reissue.
    /// </summary>
    private readonly AttachCardInfoViewModelComponent _cardInfoComponent = new();

    /// <summary>
    /// Fed by SignUp and consumed by the subscription created in Start; a Subject drops values that
    /// arrive before that subscription exists.
    /// </summary>
    private readonly Subject<Unit> _signUpSubject = new Subject<Unit>();
    private readonly Subject<Unit> _openCardScanner = new Subject<Unit>();
    private readonly Subject<LoyaltyCardReattachPlasticCardNavigationParameter> _showSuccessfullyReattached = new();
    private readonly ProfileInteractor _profileInteractor;
    private readonly IInfoMessageService _infoMessageService;

    public LoyaltyCardReattachPlasticCardViewModel(LoyaltyCardReattachPlasticCardNavigationParameter reattachNavigationParameter, 
                                IUserContext userContext, 
                                ILoyaltyCardManager loyaltyCardManager, 
                                ProfileInteractor profileInteractor, 
                                IInfoMessageService infoMessageService,
                                ILoyaltyManager loyaltyManager,
                                UrlNavigationHandler urlNavigationHandler)
    {
        _userContext = userContext;
        _loyaltyCardManager = loyaltyCardManager;
        _profileInteractor = profileInteractor;
        _infoMessageService = infoMessageService;
        _loyaltyManager = loyaltyManager;
        _urlNavigationHandler = urlNavigationHandler;
        _reattachNavigationParameter = reattachNavigationParameter;
    }

    public string ScreenTitle => "Укажите данные карты";

    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value)
            {
                return;
            }

            _state = value;
            RaisePropertyChanged();
        }
    }

    public string CloseButtonTitle => "Закрыть";
    public string ErrorTitle => "Добавить пластиковую карту";

    public string ConnectionErrorText => _loyaltyManager.ConnectionErrorText;

    public string ConnectionErrorImage => _loyaltyManager.ConnectionErrorImage;
    /// <summary>
    /// The subtitle appears only when the reattach type is ReattachVirtual.
    /// </summary>
    public bool IsSubtitleVisible => _reattachNavigationParameter.ReattachType == LoyaltyCardReattachType.ReattachVirtual;
    public string Subtitle => "Добавьте пластиковую карту к\nвиртуальной — это удобно!";


    public string CardNumberTitle => _cardInfoComponent.CardNumberTitle;

    public string CardNumberText
    {
        get => _cardInfoComponent.CardNumberText;
        set
        {
            // Text that differs only in letter case counts as unchanged, so the component keeps
            // its current text and no notification is raised.
            if (string.Equals(CardNumberText, value, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            _cardInfoComponent.CardNumberText = value;
            // Only this property is notified here; validity and the button state are re-raised
            // when input finishes in OnFinishCardNumberInput.
            RaisePropertyChanged();
        }
    }

    public string CardNumberValidationHint => _cardInfoComponent.CardNumberValidationHint;
    public bool IsCardNumberValid => _cardInfoComponent.IsCardNumberValid;

    public string CardCvcTitle => _cardInfoComponent.CardCvcTitle;

    public string CardCvcText
    {
        get => _cardInfoComponent.CardCvcText;
        set
        {
            if (string.Equals(CardCvcText, value, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            _cardInfoComponent.CardCvcText = value;
            // Unlike the card number setter, the button state is re-raised on every CVC change.
            RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
            RaisePropertyChanged();
        }
    }

    public string CardCvcValidationHint => _cardInfoComponent.CardCvcValidationHint;
    public bool IsCardCvcValid => _cardInfoComponent.IsCardCvcValid;
    public string CardCvcHintPopupTitle => _cardInfoComponent.CardCvcHintPopupTitle;

    /// <summary>
    /// Requires both fields to be entered and valid; for example, a valid number with an empty CVC
    /// keeps the button disabled.
    /// </summary>
    public bool IsSignUpButtonEnabled => IsCardNumberValid && 
                                         IsCardCvcValid && 
                                         _cardInfoComponent.IsCardNumberEntered &&
                                         _cardInfoComponent.IsCardCvcEntered;
    public string SignUpButtonTitle => "Активировать";

    public IObservable<Unit> OpenCardScannerCommand => _openCardScanner.Debounce();

    public IObservable<LoyaltyCardReattachPlasticCardNavigationParameter> ShowSuccessfullyReattachedCommand => _showSuccessfullyReattached.Debounce();

    public string LoyaltyCardNumberMask => PersonalCabinetConstants.LoyaltyCardNumberMask;

    public int LoyaltyCardCvcLength => 3;



    public override async Task Start()
    {
        await base.Start();

        // SignUp signals pass through PerformDebouncingTask into SignUpAsync, and the subscription
        // is added to CloseDisposable so it is disposed with it.
        _signUpSubject
            .PerformDebouncingTask(SignUpAsync)
            .Subscribe()
            .AddTo(CloseDisposable);
        
        _profileModel = _userContext.Profile;
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();

        AppAnalytics.AppMetrica.OpenLoyaltyAddCard();
    }

    public void OnFinishCardNumberInput()
    {
        // The component owns the text and its validation, so the text, its validity and the button
        // state are all re-raised afterwards.
        _cardInfoComponent.OnFinishCardNumberInput();
        RaisePropertyChanged(nameof(IsCardNumberValid));
        RaisePropertyChanged(nameof(CardNumberText));
        RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
    }

    public void OnFinishCardCvcInput()
    {
        _cardInfoComponent.OnFinishCardCvcInput();
        RaisePropertyChanged(nameof(IsCardCvcValid));
        RaisePropertyChanged(nameof(CardCvcText));
        RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
    }

    public void OnOpenCardScanner()
    {
        _openCardScanner.OnNext(Unit.Default);
    }

    public void SignUp()
    {
        _signUpSubject.OnNext(Unit.Default);
    }

    private async Task SignUpAsync()
    {
        // InProgress is set before the profile check, so a missing profile still briefly shows
        // progress before returning to Default.
        State = VisualState.InProgress;

        if (_profileModel == null)
        {
            State = VisualState.Default;
            return;
        }

        var success = await PerformReattachCallAsync();

        if (success)
        {
            // Balance and card are requested in parallel, each with the argument 15; the stored
            // card and the navigation below wait until both finish.
            await Task.WhenAll(
                _loyaltyManager.GetBalanceAsync(15),
                _loyaltyCardManager.GetLoyaltyCard(CancellationToken.None, true, 15));

            _userContext.LoyaltyCard = _cardInfoComponent.Entity;

            // The original navigation parameter is passed on, so the success screen receives the
            // same reattach type this screen was opened with.
            _showSuccessfullyReattached.OnNext(_reattachNavigationParameter);
        }
    }

    private async Task<bool> PerformReattachCallAsync()
    {
        var apiResult = await _loyaltyCardManager.BlockAndReissueCardAsync(_cardInfoComponent.CardNumberText, _cardInfoComponent.CardCvcText);
        
        if (apiResult.IsSuccess)
        {
            // State is left at InProgress here, so progress stays visible through the refresh in
            // SignUpAsync.
            return true;
        }
        
        // Specific errors are checked before the generic IsFailure branch, so they show their own
        // message and return the screen to Default instead of switching it to Error.
        if (apiResult.Error is CvvOrCardNumberInvalid)
        {
            _infoMessageService.ShowSnackbar("Некорректный номер карты или CVV-код", SnackbarImage.Error);
            State = VisualState.Default;
            return false;
        }
        
        if (apiResult.Error is CardNumberDuplicateError)
        {
            _infoMessageService.ShowAlert("Ошибка активации", "Данная карта уже активирована и привязана к вашему номеру телефона. Если вы хотите добавить новую карту, введите её данные", new []
            {
                new AlertButton { Title = "ОК", Type = ActionType.Destructive },
            });
            State = VisualState.Default;
            return false;
        }

        if (apiResult.IsFailure)
        {
            State = VisualState.Error;
            
            return false;
        }

        // Reached only when the result reports neither success nor failure; it is then treated as
        // success.
        State = VisualState.Default;

        return true;
    }
    
    public void HandleLink(string? url)
    {
        _urlNavigationHandler.HandleUrl(url);
    }
}
