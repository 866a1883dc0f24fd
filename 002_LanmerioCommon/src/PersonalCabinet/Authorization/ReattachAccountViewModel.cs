/*
 * Handles the case where a phone is already bound to another account, offering to move it to the
 * account identified by the given e-mail or to enter a different number. Attaching goes through a
 * confirmation alert, then verifies the phone with the e-mail account's token and the PIN, then
 * finishes login: it saves the token, loads the profile, checks the loyalty card and shows one of
 * three outcomes. Tap handlers only push into subjects. Start wires the attach subject to
 * AttachAsync, and the view subscribes to the other subjects through the debounced command
 * properties. A wrong or expired PIN switches the Enter button to a retry and hides the attach
 * button.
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
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.Errors;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

public class ReattachAccountViewModel : ScreenViewModel
{
    /// <summary>
    /// Carries both the phone credentials (phone and PIN) and the e-mail credentials (e-mail,
    /// password, token); the private properties below read straight from it.
    /// </summary>
    private readonly Parameter _parameter;
    /// <summary>
    /// Shows the confirmation alert and error snackbars. The success message after login goes
    /// through _infoMessageService instead.
    /// </summary>
    private readonly IInfoMessageService _messageService;
    private readonly IUserContext _userContext;
    private readonly IInfoMessageService _infoMessageService;
    private readonly DefaultPersonalCabinetErrorHandler _defaultPersonalCabinetErrorHandler;
    private readonly IPersonalCabinetService _personalCabinetService;
    private readonly ILoyaltyCardManager _loyaltyCardManager;
    private readonly ITokenService _tokenService;

    /// <summary>
    /// Taps on the enter and attach buttons go through these subjects, so they are only handled
    /// after Start has subscribed.
    /// </summary>
    private readonly Subject<ConfirmPhoneViewModel.Parameter> _enterSubject = new();
    private readonly Subject<Unit> _attachSubject = new();
    
    private readonly Subject<SignUpViewModel.Parameter> _openCardRolloutScreen = new();
    private readonly Subject<Unit> _openCardBlockedScreen = new();

    public ReattachAccountViewModel(
        Parameter parameter, 
        IInfoMessageService messageService,
        IUserContext userContext,
        IInfoMessageService infoMessageService,
        DefaultPersonalCabinetErrorHandler defaultPersonalCabinetErrorHandler,
        IPersonalCabinetService personalCabinetService,
        ILoyaltyCardManager loyaltyCardManager,
        ITokenService tokenService)
    {
        _parameter = parameter;
        _messageService = messageService;
        _userContext = userContext;
        _infoMessageService = infoMessageService;
        _defaultPersonalCabinetErrorHandler = defaultPersonalCabinetErrorHandler;
        _personalCabinetService = personalCabinetService;
        _loyaltyCardManager = loyaltyCardManager;
        _tokenService = tokenService;
    }
    
    private VisualState _state = VisualState.Default;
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

    public string Title => "Внимание!";
    /// <summary>
    /// Phone is passed through FormatPhone before it is shown.
    /// </summary>
    public string Header => "Номер " + Phone.FormatPhone() + " уже принадлежит другой учетной записи";
    public string Description => "Вы можете привязать его к e-mail " + Email + " или ввести другой номер телефона";

    private bool _receivedIncorrectPinError;
    /// <summary>
    /// Setting this also raises changes for EnterButtonTitle and IsAttachPhoneButtonVisible, which
    /// are computed from it.
    /// </summary>
    private bool ReceivedIncorrectPinError
    {
        get => _receivedIncorrectPinError;
        set
        {
            if (_receivedIncorrectPinError == value) return;
            _receivedIncorrectPinError = value;
            RaisePropertyChanged(nameof(EnterButtonTitle));
            RaisePropertyChanged(nameof(IsAttachPhoneButtonVisible));
            RaisePropertyChanged();
        }
    }
    
    /// <summary>
    /// After a wrong or expired PIN the same button offers a retry instead of a different number.
    /// </summary>
    public string EnterButtonTitle => ReceivedIncorrectPinError ? "Попробовать снова" : "Ввести другой номер";
    public bool IsAttachPhoneButtonVisible => !ReceivedIncorrectPinError;
    public string AttachPhoneButtonTitle => "Привязать номер к e-mail";
    public string CloseButtonText => null;

    public IObservable<ConfirmPhoneViewModel.Parameter> EnterCommand => _enterSubject.Debounce(300);
    public IObservable<SignUpViewModel.Parameter> OpenCardRolloutCommand => _openCardRolloutScreen.Debounce(300);
    public IObservable<Unit> OpenCardBlockedCommand => _openCardBlockedScreen.Debounce(300);

    private string Phone => _parameter.UserPhoneCredentionals.Phone;
    private string Pin => _parameter.UserPhoneCredentionals.Pin;

    private string Email => _parameter.UserEmailCredentionals.Email;
    private string Pass => _parameter.UserEmailCredentionals.Pass;
    private string EmailToken80 => _parameter.UserEmailCredentionals.EmailToken80;
    
    public override async Task Start()
    {
        await base.Start();
        // Taps reach AttachAsync only through PerformDebouncingTask. A Subject does not replay, so
        // taps sent before Start runs are lost.
        _attachSubject
            .PerformDebouncingTask(AttachAsync)
            .Subscribe()
            .AddTo(CloseDisposable);
    }

    public void EnterClicked()
    {
        // Hands the e-mail credentials on to the phone confirmation screen so a new number can be
        // bound to that account.
        var parameter = new ConfirmPhoneViewModel.Parameter(_parameter.UserEmailCredentionals);
        _enterSubject.OnNext(parameter);
    }

    public void AttachClicked()
    {
        _attachSubject.OnNext(Unit.Default);
    }

    private async Task AttachAsync()
    {
        // Uses the navigation token so the alert can be cancelled along with navigation.
        var cancellationToken = NavigationToken.Value;
        var text = $"Номер {Phone.FormatPhone()} будет привязан к данному аккаунту (с e-mail {Email}) и отвязан от другой учетной записи.";
        var confirm = await _messageService.ShowAlertAsync(Title, 
            text, AlertButtons.ConfirmDecline, cancellationToken);
        
        // A null result, as well as any non-positive answer, leaves the screen unchanged and makes
        // no request.
        var type = confirm?.Type;
        if (type == ActionType.Positive)
        {
            State = VisualState.InProgress;
            
            // Verifies the phone against the e-mail account using its level-80 token plus the
            // phone and PIN already received.
            var result = await _personalCabinetService.VerifyPhone(EmailToken80, Phone, Pin);

            if (result.IsSuccess)
            {
                await NavigateAfterLogin(false);
            }
            else
            {
                var error = result.Error;
                // The shared handler gets first chance; the specific messages below only run for
                // errors it does not handle.
                if (!_defaultPersonalCabinetErrorHandler.TryHandleError(error))
                {
                    if (error is IncorrectPinError)
                    {
                        ReceivedIncorrectPinError = true;
                        _messageService.ShowSnackbar("Введён неверный код подтверждения. Попробуйте еще раз",
                            SnackbarImage.Error);
                    }
                    else if (error is ExpiredPinError)
                    {
                        ReceivedIncorrectPinError = true;
                        _messageService.ShowSnackbar("Код устарел. Получите новый код подтверждения",
                            SnackbarImage.Error);
                    }
                    else
                    {
                        _messageService.ShowSnackbar("Произошла ошибка. Пожалуйста, повторите попытку позже.",
                            SnackbarImage.Error);
                    }
                }
            }
            // Resets the state whether verification succeeded or failed. After success
            // NavigateAfterLogin has already reset it in each branch.
            State = VisualState.Default;
        }
    }

    private async Task NavigateAfterLogin(bool isNewRegistration)
    {
        State = VisualState.InProgress;
        // The token is saved before the profile request, and that request uses the same token at
        // level L80.
        await _tokenService.SaveToken(new TokenModel(EmailToken80, TokenLevel.L80));
        var profileResult = await _personalCabinetService.GetProfile(new TokenModel(EmailToken80, TokenLevel.L80));
        // A failed profile request is ignored. Profile keeps its old value and the flow goes on to
        // the card check.
        if (profileResult.IsSuccess)
        {
            _userContext.Profile = profileResult.Value;            
        }
        
        var result = await _loyaltyCardManager.GetCardState();
        switch(result)
        {
            // Only this branch marks signup as shown before opening the rollout screen with
            // isNewRegistration and true.
            case LoyaltyCardState.NotRollout:
                State = VisualState.Default;
                _userContext.IsSignupWasShown = true;
                _openCardRolloutScreen.OnNext(new SignUpViewModel.Parameter(isNewRegistration, true));
                break;
            case LoyaltyCardState.Blocked:
                State = VisualState.Default;
                _openCardBlockedScreen.OnNext(Unit.Default);
                break;
            default:
                // LogIn is awaited before the state resets and the success message appears.
                // Blocked and NotRollout do not call it here.
                await _userContext.LogIn();
                State = VisualState.Default;
                var param = new SuccessfulLoginViewModel.Parameter(default, _userContext.IsFirstTimeLogin);
                _infoMessageService.ShowSuccessfulLogin(param);
                break;
        }
    }

    public class Parameter
    {
        public UserPhoneCredentionals UserPhoneCredentionals { get; }
        public UserEmailCredentionals UserEmailCredentionals { get; }

        public Parameter(UserPhoneCredentionals userPhoneCredentionals, UserEmailCredentionals userEmailCredentionals)
        {
            UserPhoneCredentionals = userPhoneCredentionals;
            UserEmailCredentionals = userEmailCredentionals;
        }
    }

    public enum VisualState
    {
        Default,
        InProgress
    }
}
