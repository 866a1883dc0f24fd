/*
 * Warns that the phone number will be bound to a new account and removed from the old one. On OK
 * it marks signup as shown and emits a debounced request to open card rollout as a new
 * registration. Unlike the sibling authorization screens, it makes no login call and no card-state
 * lookup.
 */
using System;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.LoyaltyProgram.Enums;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

public class AttentionNewAccountViewModel : ScreenViewModel
{
    public sealed class Parameter
    {
        public string Phone { get; }

        public Parameter(string phone) => Phone = phone;
    }
    
    private readonly Parameter _parameter;
    private readonly IUserContext _userContext;
    private readonly ILoyaltyCardManager _loyaltyCardManager;
    private readonly IInfoMessageService _infoMessageService;

    private readonly Subject<SignUpViewModel.Parameter> _openCardRolloutScreen = new Subject<SignUpViewModel.Parameter>();

    public AttentionNewAccountViewModel(Parameter parameter, IUserContext userContext, 
        ILoyaltyCardManager loyaltyCardManager, IInfoMessageService infoMessageService)
    {
        _parameter = parameter;
        _userContext = userContext;
        _loyaltyCardManager = loyaltyCardManager;
        _infoMessageService = infoMessageService;
    }

    public string Title => "Внимание!";

    public string CloseString => null!;

    /// <summary>
    /// The phone from the constructor parameter is formatted into the warning text on each read.
    /// </summary>
    public string Header => $"Номер {_parameter.Phone.FormatPhone()} будет привязан\nк новому аккаунту и удален из старого.";

    public string Description => $"При регистрации по этому номеру ваши\nданные не будут сохранены и перенесены.";

    public string ButtonTitle => "ОК";
    
    public IObservable<SignUpViewModel.Parameter> OpenCardRolloutCommand => _openCardRolloutScreen.Debounce();
    
    public void OkClicked()
    {
        // This screen always means a new account, so isNewRegistration is hard-coded to true.
        NavigateAfterLogin(isNewRegistration: true);
    }

    private void NavigateAfterLogin(bool isNewRegistration)
    {
        // Set before emitting, so any subscriber reacting to the rollout request already sees the
        // flag as true.
        _userContext.IsSignupWasShown = true;
        _openCardRolloutScreen.OnNext(new SignUpViewModel.Parameter(isNewRegistration));
    }
}
