/*
 * Drives the screen where the user confirms a new phone number with an SMS code. Start registers
 * the view model as an SMS listener, prepares the retriever and then requests a code. Each request
 * starts a 60-second countdown that keeps resending disabled until it completes. Whether the code
 * is typed or received by SMS, it is set on PinText, and a subscription created in the constructor
 * verifies it once it has PinLength characters. Outcomes leave through CloseCommand as a Result
 * whose WasPhoneChanged is true only after a successful verification. Errors are first offered to
 * the shared personal-cabinet error handler; any it declines are shown as snackbars.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Navigation;
using CSharpFunctionalExtensions;
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.PersonalCabinet.Interactors;
using Lanmerio.Common.Sms;

namespace Lanmerio.Common.Profile;

[RequiresAuthorization]
public class EnterPinToUpdatePhoneViewModel : ScreenViewModel, ISmsRetrieverListener
{
    /// <summary>
    /// Navigation input. The constructor reads only PhoneNumber, because the view model's own
    /// NeedHash is derived from the device.
    /// </summary>
    public class Parameter
    {
        public string PhoneNumber { get; set; }
        public bool NeedHash { get; set; }
    }
    
    /// <summary>
    /// Close payload: ClosePage sends false, and a successful verification sends true.
    /// </summary>
    public class Result
    {
        public Result(bool wasPhoneChanged)
        {
            WasPhoneChanged = wasPhoneChanged;
        }

        public bool WasPhoneChanged { get; set; }
    }
    
    private readonly IInfoMessageService _infoMessageService;
    private readonly PinInteractor _pinInteractor;
    private readonly DefaultPersonalCabinetErrorHandler _defaultPersonalCabinetErrorHandler;
    private readonly ISmsRetriever _smsRetriever;
    /// <summary>
    /// Feeds CloseCommand, and each Close call pushes one Result into it.
    /// </summary>
    private readonly Subject<Result> _onClose = new();
    
    private string _phoneText;
    private string _pinText = string.Empty;
    private string _timerText;
    private bool _isGetPinButtonEnabled;
    private Result _result = new(false);

    public EnterPinToUpdatePhoneViewModel(
        IInfoMessageService infoMessageService,
        Parameter parameter,
        PinInteractor pinInteractor,
        DefaultPersonalCabinetErrorHandler defaultPersonalCabinetErrorHandler,
        ISmsRetriever smsRetriever,
        IDeviceService deviceService)
    {
        _infoMessageService = infoMessageService;
        _pinInteractor = pinInteractor;
        _defaultPersonalCabinetErrorHandler = defaultPersonalCabinetErrorHandler;
        _smsRetriever = smsRetriever;
        PhoneText = parameter.PhoneNumber;
        // True for Android devices that the device service does not report as IsHuawei. The flag
        // is passed to every SendPin call.
        NeedHash = deviceService.IsAndroid && !deviceService.IsHuawei;

        // Puts the screen in the idle state (button enabled, timer text 01:00) before Start
        // requests the first code.
        ResetPinGettingState();

        // Each PinText change of exactly PinLength characters triggers SendPinAsync through the
        // sampling extension. Shorter input is ignored.
        this.OnPropertyChanges(p => p.PinText)
            .Where(p => p.Length == PinLength)
            .PerformSamplingTask(SendPinAsync)
            .Subscribe();
    }

    public string PhoneText
    {
        get => _phoneText;
        set
        {
            if (string.Equals(_phoneText, value))
                return;

            _phoneText = value;
            // Hint is built from PhoneText, so bindings must also be told that Hint changed.
            RaisePropertyChanged(nameof(Hint));
            RaisePropertyChanged();
        }
    }
    
    public bool NeedHash { get; }

    /// <summary>
    /// Fills the {0} placeholder with the phone number as formatted by PhoneHelper.
    /// </summary>
    public AttributedText Hint => new(
        "На номер {0} отправлен код подтверждения",
        PhoneHelper.FormatPhone(PhoneText)
    );

    public string PlaceholderString => "Код подтверждения";

    public string EnterString => "Готово";

    public string HelperText => "Повторный запрос кода возможен через 60 секунд";

    /// <summary>
    /// While the countdown runs, the title shows the remaining time. That is why both
    /// IsGetPinButtonEnabled and TimerText raise ButtonTitle changes.
    /// </summary>
    public string ButtonTitle => IsGetPinButtonEnabled
        ? "Отправить код еще раз"
        : $"Запросить через {TimerText}";
    
    public string TimerText
    {
        get => _timerText;
        set
        {
            if (string.Equals(_timerText, value))
                return;

            _timerText = value;
            RaisePropertyChanged(nameof(ButtonTitle));
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Subscribers receive close results after the Debounce(300) operator, not directly from the
    /// subject.
    /// </summary>
    public IObservable<Result> CloseCommand => _onClose.Debounce(300);
    
    public string PinText
    {
        get => _pinText;
        set 
        {
            // Longer input is cut to PinLength, so "123456" becomes "1234" and the length filter
            // can still fire. The change is raised even when the value is the same.
            _pinText = value.Length > PinLength
                ? value.Substring(0, PinLength) 
                : value;
            RaisePropertyChanged();
        }
    }
    
    public static int PinLength => 4;

    public bool IsGetPinButtonEnabled
    {
        get => _isGetPinButtonEnabled;
        set
        {
            if (_isGetPinButtonEnabled == value) 
                return;
            _isGetPinButtonEnabled = value;
            RaisePropertyChanged(nameof(ButtonTitle));
            RaisePropertyChanged();
        }
    }

    public string Title => "Введите код";

    public override async Task Start()
    {
        await base.Start();
        
        // The listener registration is added to CloseDisposable, so it is disposed together with
        // the screen's other subscriptions.
        _smsRetriever
            .AddListener(this)
            .AddTo(CloseDisposable);
        await _smsRetriever.Prepare();
        
        // The first code is requested automatically when the screen starts.
        await GetPinAsync();
    }

    public async Task GetPinAsync()
    {
        if (IsGetPinButtonEnabled == false)
            await Task.Yield();

        // Keeps resending disabled until the countdown below completes.
        IsGetPinButtonEnabled = false;
        
        var pinResult = await _pinInteractor.SendPin(
            PhoneText,
            NeedHash);
        
        if (pinResult.IsFailure)
        {
            // When the shared handler takes the error, the method returns before any countdown is
            // started.
            if (_defaultPersonalCabinetErrorHandler.TryHandleError(pinResult.Error))
                return;
            
            if (pinResult.Error is PhoneOfAnotherAccountError)
            {
                _infoMessageService.ShowSnackbar("Пользователь с таким номером уже существует.", SnackbarImage.Error);
            }
            else
            {
                _infoMessageService.ShowSnackbar("Произошла ошибка. Пожалуйста, повторите попытку позже.", SnackbarImage.Error);
            }
        }
        
        // Other failures still start the countdown. Interval emits t = 0 to 59, Take(60) ends it,
        // and Finally restores the enabled button and 01:00.
        Observable
            .Interval(TimeSpan.FromSeconds(1))
            .Take(60)
            .Finally(ResetPinGettingState)
            .Subscribe(t =>
            {
                // Shows the remaining time: t = 0 gives 00:59 and t = 59 gives 00:00.
                TimerText = TimeSpan.FromSeconds(60 - t - 1).ToString(@"mm\:ss");
            })
            .AddTo(CloseDisposable);
    }

    private async Task SendPinAsync()
    {
        await VerifyPhoneAsync();
    }

    private void ResetPinGettingState()
    {
        IsGetPinButtonEnabled = true;
        TimerText = TimeSpan.FromSeconds(60).ToString(@"mm\:ss");
    }

    private async Task VerifyPhoneAsync()
    {
        var verifyResult = await _pinInteractor.VerifyPhoneNumber(PhoneText, PinText);
        // Deconstructs the CSharpFunctionalExtensions result into a success flag and an error. The
        // other two parts are discarded.
        var (success, _, _, error) = verifyResult;

        if (success)
        {
            // The only path that reports WasPhoneChanged = true.
            Close(true);
        }
        else
        {
            if (_defaultPersonalCabinetErrorHandler.TryHandleError(error!))
                return;

            // Errors the shared handler declines are mapped by type to a specific snackbar
            // message. Any other type gets a generic message.
            switch (error)
            {
                case IncorrectPinError:
                    _infoMessageService.ShowSnackbar("Неверный код. Попробуйте еще раз.", SnackbarImage.Error);
                    break;
                case ExpiredPinError:
                    _infoMessageService.ShowSnackbar("Код устарел. Получите новый код подтверждения.", SnackbarImage.Error);
                    break;
                case PhoneOfAnotherAccountError:
                    _infoMessageService.ShowSnackbar("Пользователь с таким номером уже существует.", SnackbarImage.Error);
                    break;
                default:
                    _infoMessageService.ShowSnackbar("Произошла ошибка. Пожалуйста, повторите попытку позже.", SnackbarImage.Error);
                    break;
            }
        }
    }

    private void Close(bool successful = false)
    {
        _onClose.OnNext(new Result(successful));
    }

    public void ClosePage()
    {
        Close(false);
    }

    public void OnSmsRecieved(string sms)
    {
        // Takes the first PinLength characters of the received text. Assigning PinText runs the
        // same auto-verification as typed input.
        PinText = sms.Substring(0, PinLength);
    }
}
