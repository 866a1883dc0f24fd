/*
 * Runs the registration screen where the user enters a phone number and asks for an SMS code. In
 * Start, edits to PhoneText are saved to the authorization cache through a sampling task, and the
 * first edit is tracked once for analytics. The last cached phone is then loaded back into the
 * field. Register sends analytics events and pushes a PIN-verification parameter that the view
 * turns into navigation. Each resume asks the view to focus the phone input.
 */
using System;
using System.Linq;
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
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.PersonalCabinet.Interactors;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

public class RegisterViewModel : ScreenViewModel
{
    private readonly AuthorizationCacheInteractor _authorizationCacheInteractor;
    private readonly PinInteractor _pinInteractor;
    private readonly DefaultPersonalCabinetErrorHandler _defaultPersonalCabinetErrorHandler;
    private readonly IInfoMessageService _messageService;

    private VisualState _state = VisualState.Default;
    /// <summary>
    /// Has a public setter that raises a change, so the view can drive the register button through
    /// binding.
    /// </summary>
    private bool _canRegister;

    private readonly Subject<InfoPageViewModel.Parameter> _onPrivacyPolicy = new();
    private readonly Subject<VerifyPinViewModel.Parameter> _navigateToPinEnter = new();
    private readonly Subject<Unit> _focusPhoneInputSubject = new();

    public RegisterViewModel(
        AuthorizationCacheInteractor authorizationCacheInteractor,
        PinInteractor pinInteractor,
        DefaultPersonalCabinetErrorHandler defaultPersonalCabinetErrorHandler, 
        IInfoMessageService messageService)
    {
        _authorizationCacheInteractor = authorizationCacheInteractor;
        _pinInteractor = pinInteractor;
        _defaultPersonalCabinetErrorHandler = defaultPersonalCabinetErrorHandler;
        _messageService = messageService;
    }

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

    public string Title => "Регистрация";
    public string CloseString => "Закрыть";
    public string DoneString => "Готово";
    public string PhonePlaceholder => "Номер телефона";
    
    private string _phoneText = string.Empty;

    /// <summary>
    /// Raises PhoneTextFormatted first, then its own change. The Equals check prevents saves and
    /// events when the text is unchanged.
    /// </summary>
    public string PhoneText
    {
        get => _phoneText;
        set
        {
            if (string.Equals(_phoneText, value)) return;
            _phoneText = value;
            
            RaisePropertyChanged(nameof(PhoneTextFormatted));
            RaisePropertyChanged();
        }
    }
    
    /// <summary>
    /// Adds "7" in front of the entered digits, so "123" becomes "7123"; this is the form passed to
    /// the PIN screen.
    /// </summary>
    private string PhoneTextFormatted => "7" + PhoneText;
    public string PhoneMask => PersonalCabinetConstants.PhoneMask;
    public string ReceiveSmsButton => "Получить код";
    
    public LinkedText LegalString => new LinkedText(
        $"Нажимая на кнопку «{ReceiveSmsButton}», вы соглашаетесь с {{0}} и даете согласие на обработку ваших персональных данных",
        "Политикой конфиденциальности", ShowPrivacyPolicy);

    public bool CanRegister
    {
        get => _canRegister;
        set
        {
            if (_canRegister == value) return;
            _canRegister = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Not debounced, so every resume sends a focus request.
    /// </summary>
    public IObservable<Unit> FocusPhoneInputCommand => _focusPhoneInputSubject;
    public IObservable<InfoPageViewModel.Parameter> OpenPrivacyPolicyCommand => _onPrivacyPolicy.Debounce(300);

    public IObservable<VerifyPinViewModel.Parameter> NavigateToPinCommand => _navigateToPinEnter;
    
    private void ShowPrivacyPolicy()
    {
        _onPrivacyPolicy.OnNext(new InfoPageViewModel.Parameter(InfoType.PrivacyPolicy));
    }

    public override async Task Start()
    {
        await base.Start();
        
        // The first emitted value is skipped, and later values go through PerformSamplingTask, so
        // not every keystroke triggers a separate save.
        this.OnPropertyChanges(p => p.PhoneText)
            .Skip(1)
            .PerformSamplingTask(SavePhone)
            .Subscribe()
            .AddTo(CloseDisposable);
        
        // Take(1) limits the start-of-input analytics event to the first value emitted after
        // subscription.
        this.OnPropertyChanges(p => p.PhoneText)
            .Take(1)
            .Subscribe(_ =>
            {
                AppAnalytics.AppMetrica.TrackEvent("registrationScreenPhoneStart");
            })
            .AddTo(CloseDisposable);

        // Runs after both subscriptions exist, so the restored value flows through them like an
        // edit.
        PhoneText = await _authorizationCacheInteractor.GetPhone();
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();
        // Fires on every resume, not just the first, so returning to the screen focuses the phone
        // field again.
        _focusPhoneInputSubject.OnNext(Unit.Default);
        AppAnalytics.AppMetrica.TrackEvent("registrationScreenView");
    }

    public void Register()
    {
        AppAnalytics.Firebase.ButtonClick("entry_tap_on_receive_code");
        AppAnalytics.AppMetrica.TrackEvent("registrationScreenButtonGetCode");
        
        // Uses CameFrom.Register and the prefixed number so the PIN screen knows the code is for
        // registration.
        var parameter = new VerifyPinViewModel.Parameter(VerifyPinViewModel.CameFrom.Register, PhoneTextFormatted, null, "Регистрация");
        _navigateToPinEnter.OnNext(parameter);
    }
    
    public void OnCloseClick()
    {
        AppAnalytics.AppMetrica.TrackEvent("registrationScreenButtonClose");
    }
    
    private async Task SavePhone(string phone)
    {
        // ConfigureAwait(false) is harmless here because nothing runs after the save that needs
        // the original context.
        await _authorizationCacheInteractor.SavePhone(phone).ConfigureAwait(false);
    }
    
    public enum VisualState
    {
        Default,
        InProgress,
        SMSReceived
    }
}
