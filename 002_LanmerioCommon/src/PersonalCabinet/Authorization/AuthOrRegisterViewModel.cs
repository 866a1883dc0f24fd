/*
 * Welcome screen offering login or registration. Each button records analytics events and then
 * emits on a subject that the view observes to navigate. The initial State comes from the
 * constructor parameter, and ChangeStateFromResult can switch it later from an integer code
 * returned by another screen. Login and registration emissions are debounced.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Analytics;
using static Lanmerio.Common.Analytics.AppAnalytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.DynamicFeedback.Services;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

public class AuthOrRegisterViewModel : ScreenViewModel
{
    public class Parameter
    {
        /// <summary>
        /// The Default initializer is always overwritten, because the only constructor assigns
        /// State.
        /// </summary>
        public VisualState State { get; } = VisualState.Default;

        public Parameter(VisualState state)
        {
            State = state;
        }
    }
    
    public enum VisualState
    {
        Default,
        NotAuth
    }
    
    private readonly Parameter _parameter;
    private readonly DynamicFeedbackService _dynamicFeedbackService;

    private readonly Subject<Unit> _closeSubject = new Subject<Unit>();
    private readonly Subject<Unit> _registrationSubject = new Subject<Unit>();
    private readonly Subject<LoginViewModel.Parameter> _loginSubject = new Subject<LoginViewModel.Parameter>();

    private VisualState _state;

    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value)
                return;

            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    public AuthOrRegisterViewModel(Parameter parameter, DynamicFeedbackService dynamicFeedbackService)
    {
        _parameter = parameter;
        _dynamicFeedbackService = dynamicFeedbackService;
        // Assigning through the property means that Default, which matches the field's initial
        // value, raises no notification, while NotAuth does.
        State = _parameter.State;
    }

    public string Title => "Добро пожаловать!";
    
    public string NotAuthTitle => "Пожалуйста, авторизуйтесь";

    public string UnderLogoText => "Вы сможете совершать покупки\nи пользоваться вашей картой Ашан.";

    public string CloseString => "Закрыть";

    public string LoginDescription => "Вход для зарегистрированных пользователей";

    public string RegisterDescription => "Или зарегистрировать новый аккаунт";

    public string SignButton => "Войти";

    public string RegisterButton => "Зарегистрироваться";

    public string ShowCatalogButton => "Смотреть каталог";

    public IObservable<Unit> CloseCommand => _closeSubject;
    /// <summary>
    /// Login and registration are debounced against repeated taps; CloseCommand exposes its subject
    /// without debouncing.
    /// </summary>
    public IObservable<LoginViewModel.Parameter> LoginCommand => _loginSubject.Debounce();
    public IObservable<Unit> RegistrationCommand => _registrationSubject.Debounce();

    /// <summary>
    /// Screen identifier, also passed as the screen argument in the Firebase button events below.
    /// </summary>
    protected override string ScreenName => "entry_welcome";

    public override System.Threading.Tasks.Task OnResumed()
    {
        AppMetrica.TrackEvent("welcomeScreenView");
        return base.OnResumed();
    }

    public void SignClicked()
    {
        AppMetrica.TrackEvent("welcomeScreenButtonAuth");
        AppAnalytics.Firebase.ButtonClick("entry_enter", "entry_welcome");

        // Login always starts in phone mode, with the remaining three parameter values left null.
        _loginSubject.OnNext(new LoginViewModel.Parameter(EnterBy.Phone, null, null, null));
    }

    public void RegistrationClicked()
    {
        AppMetrica.TrackEvent("welcomeScreenButtonRegistration");
        AppAnalytics.Firebase.ButtonClick("entry_reg", "entry_welcome");
        _registrationSubject.OnNext(Unit.Default);
    }
    
    public void ChangeStateFromResult(int stateCode)
    {
        // The integer is cast with no range check: 0 gives Default and 1 gives NotAuth, while a
        // code such as 5 is stored as an unnamed enum value.
        State = (VisualState)stateCode;
    }
}
