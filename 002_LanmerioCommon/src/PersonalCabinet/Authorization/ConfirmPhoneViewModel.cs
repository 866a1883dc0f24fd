/*
 * Drives a phone-entry screen that completes an email-based sign-in. Start fills the phone field
 * from the authorization cache, and the view binds PhoneText and State. RequestPinCode then pushes
 * a parameter for the PIN-verification screen onto NavigateToPinCommand. Navigation and the
 * privacy-policy link are exposed only as observables, so the owning view or navigator must
 * subscribe to act on them. State begins InProgress and drops to Default on the first resume only.
 */
using System;
using System.Net;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.PersonalCabinet.Interactors;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

public class ConfirmPhoneViewModel : ScreenViewModel
{
    /// <summary>
    /// Carries the email credentials gathered on the previous step; RequestPinCode forwards them
    /// unchanged into the PIN-verification parameter.
    /// </summary>
    public class Parameter
    {
        public UserEmailCredentionals UserEmailCredentionals { get; }

        public Parameter(UserEmailCredentionals userEmailCredentionals)
        {
            UserEmailCredentionals = userEmailCredentionals;
        }
    }
    
    public enum VisualState
    {
        Default,
        InProgress
    }
    
    private readonly UserEmailCredentionals _userEmailCredentionals;
    private readonly PinInteractor _pinInteractor;
    private readonly DefaultPersonalCabinetErrorHandler _defaultPersonalCabinetErrorHandler;
    private readonly AuthorizationCacheInteractor _cacheInteractor;

    private readonly Subject<InfoPageViewModel.Parameter> _onPrivacyPolicy = new();
    private readonly Subject<VerifyPinViewModel.Parameter> _navigateToPinEnter = new();

    /// <summary>
    /// Starts as InProgress so the screen stays in its busy state until OnResumed runs for the
    /// first time.
    /// </summary>
    private VisualState _state = VisualState.InProgress;

    /// <summary>
    /// Set on the first OnResumed so the switch to Default happens once, however many times the
    /// screen resumes.
    /// </summary>
    private bool _iOSHackApplied;

    private string _phoneText = string.Empty;
    private bool _canLoginByPhone;
    
    public ConfirmPhoneViewModel(
        PinInteractor pinInteractor,
        DefaultPersonalCabinetErrorHandler defaultPersonalCabinetErrorHandler,
        AuthorizationCacheInteractor cacheInteractor,
        Parameter? parameter = null)
    {
        // Null when the screen is built without a Parameter; RequestPinCode then forwards null
        // credentials.
        _userEmailCredentionals = parameter?.UserEmailCredentionals;
        _pinInteractor = pinInteractor;
        _defaultPersonalCabinetErrorHandler = defaultPersonalCabinetErrorHandler;
        _cacheInteractor = cacheInteractor;
    }
    
    public VisualState State
    {
        get => _state;
        private set
        {
            if(_state == value)
                return;

            _state = value;
            RaisePropertyChanged();
        }
    }
    
    public string Title => "Подтверждение телефона";
    
    public string Message => "Введите номер телефона, чтобы получить код подтверждения и завершить авторизацию";
    
    public string CloseString => "Закрыть";
    
    public string DoneString => "Готово";
    
    public string Header => "Номер телефона";
    
    public string PhonePlaceholder => "+7 (ХХХ) ХХХ-ХХ-ХХ";
    
    public string PhoneText
    {
        get => _phoneText;
        set
        {
            if (string.Equals(_phoneText, value, StringComparison.Ordinal))
                return;

            _phoneText = value;
            // PhoneTextFormatted is derived from PhoneText, so its change is raised here too;
            // without it, anything bound to the formatted value would go stale.
            RaisePropertyChanged(nameof(PhoneTextFormatted));
            RaisePropertyChanged();
        }
    }
    
    /// <summary>
    /// Prepends 7 to the raw field value; for example, PhoneText 9001234567 becomes 79001234567,
    /// which is what RequestPinCode sends.
    /// </summary>
    private string PhoneTextFormatted => $"7{PhoneText}";

    public string PhoneMask => PersonalCabinetConstants.PhoneMask;
    
    public string ReceiveSmsButton => "Получить код";
    
    /// <summary>
    /// Nothing in this class sets it; the setter raises a change only when the value actually
    /// differs.
    /// </summary>
    public bool CanLoginByPhone
    {
        get => _canLoginByPhone;
        set
        {
            if(_canLoginByPhone == value)
                return;

            _canLoginByPhone = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// The doubled braces leave a literal {0} in the interpolated text, which LinkedText fills with
    /// the link phrase that invokes ShowPrivacyPolicy. A new instance is built on each read.
    /// </summary>
    public LinkedText PhoneLegalString =>
        new(@$"Нажимая на кнопку «{ReceiveSmsButton}», вы соглашаетесь с {{0}} и даете согласие на обработку ваших персональных данных",
            "Политикой конфиденциальности",
            ShowPrivacyPolicy);
    
    public IObservable<VerifyPinViewModel.Parameter> NavigateToPinCommand => _navigateToPinEnter;
    
    /// <summary>
    /// Consumers only see the stream after the Debounce(300) step, never the raw subject.
    /// </summary>
    public IObservable<InfoPageViewModel.Parameter> OpenPrivacyPolicyCommand =>
        _onPrivacyPolicy.Debounce(300);
    
    public override async Task Start()
    {
        await base.Start();

        // Replaces whatever the field held before the cache lookup completes; the setter skips
        // notification when the cached phone equals the current text.
        PhoneText = await _cacheInteractor.GetPhone();
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();

        if (!_iOSHackApplied)
        {
            _iOSHackApplied = true;
            State = VisualState.Default;
        }
    }
    private void ShowPrivacyPolicy()
    {
        _onPrivacyPolicy.OnNext(new InfoPageViewModel.Parameter(InfoType.PrivacyPolicy));
    }
    /// <summary>
    /// Emits rather than navigating itself, so nothing happens unless NavigateToPinCommand has a
    /// subscriber. The phone is sent with the 7 prefix, and this screen's title is reused as the
    /// PIN screen's title.
    /// </summary>
    public void RequestPinCode()
    {
        _navigateToPinEnter.OnNext(new VerifyPinViewModel.Parameter(
            VerifyPinViewModel.CameFrom.ConfirmPhoneForEmail,
            PhoneTextFormatted,
            _userEmailCredentionals,
            "Подтверждение телефона"
        ));
    }
}
