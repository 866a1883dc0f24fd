/*
 * Backs the screen shown when the entered phone already belongs to an account, and logs the user
 * into that account from a single button. A click pushes into _loginSubject. Start subscribes that
 * subject through PerformDebouncingTask, so clicks before Start do nothing, and the subscription
 * is disposed with CloseDisposable. LoginAsync shows progress and logs in through the user
 * context. NavigateAfterLogin then checks the loyalty card state and either emits on one of two
 * debounced navigation observables or shows the successful-login message.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using static Lanmerio.Common.Analytics.AppAnalytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

public class AlreadyRegisteredViewModel : ScreenViewModel
{
    private readonly ILoyaltyCardManager _loyaltyCardManager;
    private readonly Parameter _parameter;
    private readonly IUserContext _userContext;
    private readonly IInfoMessageService _messageService;
    private readonly ILoyaltyManager _loyaltyManager;

    /// <summary>
    /// Login requests go through this subject so that the pipeline built in Start can debounce
    /// repeated clicks instead of starting several logins.
    /// </summary>
    private readonly Subject<Unit> _loginSubject = new Subject<Unit>();
    private readonly Subject<SignUpViewModel.Parameter> _openCardRolloutScreen = new Subject<SignUpViewModel.Parameter>();
    private readonly Subject<Unit> _openCardBlockedScreen = new Subject<Unit>();

    private VisualState _state;
    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value) return;
            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    public string CloseString => null!;
    public string Title => "Вы уже зарегистрированы";
    public string Header => $"Мы нашли аккаунт с данным номером\nтелефона. Используйте его для входа.";
    public string Description => "Если после авторизации возникнут вопросы,\nпожалуйста, обратитесь в службу поддержки";
    /// <summary>
    /// The phone comes from the constructor parameter and is formatted on each read for the button
    /// caption.
    /// </summary>
    public string LoginAccountButton => "Войти по " + _parameter.Phone.FormatPhone();
    
    public IObservable<SignUpViewModel.Parameter> OpenCardRolloutCommand => _openCardRolloutScreen.Debounce();
    
    public IObservable<Unit> OpenCardBlockedCommand => _openCardBlockedScreen.Debounce();
    

    public AlreadyRegisteredViewModel(Parameter parameter, IUserContext userContext, IInfoMessageService messageService, 
        ILoyaltyCardManager loyaltyCardManager, ILoyaltyManager loyaltyManager)
    {
        _parameter = parameter;
        _userContext = userContext;
        _messageService = messageService;
        _loyaltyCardManager = loyaltyCardManager;
        _loyaltyManager = loyaltyManager;
    }
    
    public override async Task Start()
    {
        await base.Start();

        // PerformDebouncingTask runs LoginAsync for emitted clicks, and AddTo ties the
        // subscription's lifetime to CloseDisposable.
        _loginSubject.PerformDebouncingTask(async () => await LoginAsync()).Subscribe().AddTo(CloseDisposable);
    }
    
    public override async Task OnResumed()
    {
        await base.OnResumed();
        AppMetrica.TrackEvent("registrationStep2ScreenView");
    }
    
    private async Task LoginAsync()
    {
        State = VisualState.InProgress;

        await _userContext.LogIn();
        await NavigateAfterLogin();

        State = VisualState.Default;
    }

    public void LoginClicked()
    {
        AppMetrica.TrackEvent("registrationStep2ScreenButtonExistingAcc");
        _loginSubject.OnNext(Unit.Default);
    }

    private async Task NavigateAfterLogin()
    {
        // The flag is set before the card state is awaited, so it is already true whichever route
        // follows.
        _userContext.IsSignupWasShown = true;
        var cardState = await _loyaltyCardManager.GetCardState();
        // Only NotRollout and Blocked redirect; any other card state falls through to the success
        // message with AlreadyRegistered as the origin.
        switch (cardState)
        {
            case LoyaltyCardState.NotRollout:
                _openCardRolloutScreen.OnNext(new SignUpViewModel.Parameter(isNewRegistration: false));
                return;
            case LoyaltyCardState.Blocked:
                _openCardBlockedScreen.OnNext(Unit.Default);
                return;
        }

        _messageService.ShowSuccessfulLogin(new SuccessfulLoginViewModel.Parameter(SuccessfulLoginViewModel.CameFrom.AlreadyRegistered));
    }
    
    /// <summary>
    /// Normal and Progress are aliases with the same values as Default and InProgress, so Normal ==
    /// Default holds in comparisons and in the State setter.
    /// </summary>
    public enum VisualState
    {
        Default,
        InProgress,
        Normal = Default,
        Progress = InProgress,
    }
    
    public sealed class Parameter
    {
        public string Phone { get; }

        public Parameter(string phone) => Phone = phone;
    }
}
