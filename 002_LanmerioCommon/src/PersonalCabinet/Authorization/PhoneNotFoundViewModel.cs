/*
 * Drives the screen shown when a phone number matches no account, letting the user edit the
 * number, request an SMS code or go on to register with it. Editing PhoneNumber or PhoneIsValid
 * triggers OnPhoneChanged through subscriptions made in Start, which picks the SubState. Buttons
 * do not navigate directly; they push parameters into subjects exposed as observable commands for
 * the view to follow. Registration reads the loyalty card state and picks one of three outcomes:
 * the card rollout screen, the blocked-card screen or the successful-login message. Start must run
 * before phone edits affect SubState.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.PersonalCabinet.Interactors;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

/// <summary>
/// No user with this phone found, offer to register a new one or signup with email
/// </summary>
public class PhoneNotFoundViewModel : ScreenViewModel
{
    /// <summary>
    /// Holds the phone that was not found; OnPhoneChanged compares against it, and the constructor
    /// seeds PhoneNumber from it.
    /// </summary>
    private readonly Parameter _parameter;
    private readonly PinInteractor _pinInteractor;
    private readonly DefaultPersonalCabinetErrorHandler _errorHandler;
    private readonly IUserContext _userContext;
    private readonly ILoyaltyCardManager _loyaltyCardManager;
    private readonly IInfoMessageService _infoMessageService;
    
    /// <summary>
    /// Each subject below backs one public command, so a button handler only calls OnNext and the
    /// view decides how to navigate.
    /// </summary>
    private readonly Subject<InfoPageViewModel.Parameter> _showInfoPage = new();
    private readonly Subject<LoginViewModel.Parameter> _loginByEmail = new();
    private readonly Subject<VerifyPinViewModel.Parameter> _openVerifyPinScreen = new();
    private readonly Subject<SignUpViewModel.Parameter> _signUpSubject = new ();
    private readonly Subject<string> _sendPinSubject = new ();
    private readonly Subject<SignUpViewModel.Parameter> _openCardRolloutScreen = new ();
    private readonly Subject<Unit> _openCardBlockedScreen = new ();

    private VisualState _state = VisualState.Default;
    /// <summary>
    /// Setter raises a change only on a real transition, so repeated assignments of the same state
    /// cause no view updates.
    /// </summary>
    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value) return;
            _state = value;
            RaisePropertyChanged();
        }
    }
    
    private VisualSubState _subState = VisualSubState.NotFound;
    /// <summary>
    /// Starts as NotFound; Start's subscriptions are what move it to Entering or Ready.
    /// </summary>
    public VisualSubState SubState
    {
        get => _subState;
        private set
        {
            if (_subState == value) return;
            _subState = value;
            RaisePropertyChanged();
        }
    }
    
    public string Title => "Войти";
    public string PhoneHint => "Телефон";
    public string PhoneNotFoundError => "Данный номер телефона не найден";
    public string LoginHint => "Если у вас уже был аккаунт";
    public string LoginByEmailButton => "Войти по E-mail";
    public bool IsLoginByEmailButtonVisible => false;
    public string RegisterButton => "Регистрация с этим номером";

    private string _phoneNumber;
    /// <summary>
    /// Raises the change for PhoneNumberFormatted before its own, because Start listens to
    /// PhoneNumberFormatted rather than to this property.
    /// </summary>
    public string PhoneNumber 
    { 
        get => _phoneNumber; 
        set 
        { 
            if (string.Equals(_phoneNumber, value)) return; 
            _phoneNumber = value;
            
            RaisePropertyChanged(nameof(PhoneNumberFormatted));
            RaisePropertyChanged();
        }
    }
    
    /// <summary>
    /// Prefixes the raw input with "7", so an input of "123" yields "7123".
    /// </summary>
    private string PhoneNumberFormatted => "7" + PhoneNumber;

    private bool _phoneIsValid;
    public bool PhoneIsValid
    {
        get => _phoneIsValid;
        set
        {
            if (_phoneIsValid == value) return;
            _phoneIsValid = value;
            RaisePropertyChanged();
        }
    }
    
    public string PhoneMask => PersonalCabinetConstants.PhoneMask;
    public string SendSmsButton => "Получить код";
    
    /// <summary>
    /// The {0} placeholder is doubled in the interpolated string so it survives as a literal slot
    /// that LinkedText fills with the link text; tapping the link calls ShowPrivacyPolicy.
    /// </summary>
    public LinkedText LegalString => new LinkedText(
        $"Нажимая на кнопку «{SendSmsButton}», я даю согласие на обработку персональных данных, согласие с {{0}} и подтверждаю своё совершеннолетие",
        "Политикой конфиденциальности", ShowPrivacyPolicy);
    
    /// <summary>
    /// Every command here except VerifyPinCommand is debounced, so quick repeated taps produce a
    /// single navigation.
    /// </summary>
    public IObservable<InfoPageViewModel.Parameter> ShowInfoPageCommand =>
        _showInfoPage.Debounce(300);

    public IObservable<LoginViewModel.Parameter> LoginByEmailCommand =>
        _loginByEmail.Debounce(300);
    
    /// <summary>
    /// Not debounced, so each SendPin call is forwarded straight away.
    /// </summary>
    public IObservable<VerifyPinViewModel.Parameter> VerifyPinCommand =>
        _openVerifyPinScreen;

    public IObservable<SignUpViewModel.Parameter> SignUpCommand =>
        _signUpSubject.Debounce(300);
    
    public IObservable<SignUpViewModel.Parameter> OpenCardRolloutCommand =>
        _openCardRolloutScreen.Debounce(300);
    
    public IObservable<Unit> OpenCardBlockedCommand =>
        _openCardBlockedScreen.Debounce(300);

    public PhoneNotFoundViewModel(
        Parameter parameter,
        PinInteractor pinInteractor,
        DefaultPersonalCabinetErrorHandler errorHandler, 
        IUserContext userContext, 
        ILoyaltyCardManager loyaltyCardManager, 
        IInfoMessageService infoMessageService)
    {
        _parameter = parameter;
        _pinInteractor = pinInteractor;
        _errorHandler = errorHandler;
        _userContext = userContext;
        _loyaltyCardManager = loyaltyCardManager;
        _infoMessageService = infoMessageService;
        
        // Runs before Start subscribes to property changes, so this first value does not go
        // through OnPhoneChanged.
        PhoneNumber = parameter.UserPhoneCredentionals.Phone;
    }

    public override async Task Start()
    {
        await base.Start();
        
        // Subscriptions are added to CloseDisposable, so they stay active until the screen closes.
        this.OnPropertyChanges(x => x.PhoneNumberFormatted)
            .Subscribe(OnPhoneChanged)
            .AddTo(CloseDisposable);
        
        // A change in validity alone also recomputes the sub-state, using the current formatted
        // phone.
        this.OnPropertyChanges(x => x.PhoneIsValid)
            .Subscribe(_ => OnPhoneChanged(PhoneNumberFormatted))
            .AddTo(CloseDisposable);
    }

    /// <summary>
    /// Checks run in order: a match with the original phone wins over validity, so such a number
    /// shows NotFound even when PhoneIsValid is true; otherwise a valid number is Ready and
    /// anything else is Entering.
    /// </summary>
    private void OnPhoneChanged(string phone)
    {
        if (phone == _parameter.UserPhoneCredentionals.Phone)
        {
            SubState = VisualSubState.NotFound;
        }
        else if (PhoneIsValid)
        {
            SubState = VisualSubState.Ready;
        }
        else
        {
            SubState = VisualSubState.Entering;
        }
    }

    private void ShowPrivacyPolicy()
    {
        _showInfoPage.OnNext(new InfoPageViewModel.Parameter(InfoType.PrivacyPolicy));
    }

    public void LoginByEmail()
    {
    }

    public Task Register()
    {
        // Passes true since the button offers registration with this number.
        return NavigateAfterLogin(true);
    }
    
    public void SendPin()
    {
        // Sends the prefixed number and marks the request as coming from Login, so the PIN screen
        // treats it as a sign-in.
        var parameter = new VerifyPinViewModel.Parameter(VerifyPinViewModel.CameFrom.Login, PhoneNumberFormatted, null, "Войти");
        _openVerifyPinScreen.OnNext(parameter);
    }
    
    private async Task NavigateAfterLogin(bool isNewRegistration)
    {
        // The flag is set before the card state is read, so it is set whichever branch follows.
        _userContext.IsSignupWasShown = true;
        
        // Any state other than NotRollout or Blocked falls to the default branch and counts as a
        // successful login.
        var result = await _loyaltyCardManager.GetCardState();
        switch(result)
        {
            case LoyaltyCardState.NotRollout:
                // The first argument carries isNewRegistration, which is true when reached through
                // Register.
                _openCardRolloutScreen.OnNext(new SignUpViewModel.Parameter(isNewRegistration, true));
                break;
            case LoyaltyCardState.Blocked:
                _openCardBlockedScreen.OnNext(Unit.Default);
                break;
            default:
                // Passes default as the first argument and whether this is the user's first login
                // as the second.
                var param = new SuccessfulLoginViewModel.Parameter(default, _userContext.IsFirstTimeLogin);
                _infoMessageService.ShowSuccessfulLogin(param);
                break;
        }
    }

    public class Parameter
    {
        public UserPhoneCredentionals UserPhoneCredentionals { get; }

        public Parameter(UserPhoneCredentionals userPhoneCredentionals)
        {
            UserPhoneCredentionals = userPhoneCredentionals;

        }    
    }

    /// <summary>
    /// Auth and LoadingAccount are aliases, not new values: Auth equals Default (0) and
    /// LoadingAccount equals InProgress (1), so comparisons between the paired names are equal.
    /// </summary>
    public enum VisualState
    {
        Default,
        InProgress,
        Auth = Default,
        LoadingAccount = InProgress
    }
    
    public enum VisualSubState
    {
        NotFound,
        Entering,
        Ready
    }
}
