/*
 * Backs a screen that greets the user and shows a personal-data warning from the triggers manager.
 * On continue, it emits a sign-up parameter through a debounced command for the navigating code to
 * act on.
 */
using System;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.Triggers;

public class PersonalProfileCheckViewModel : ScreenViewModel
{
    private readonly IUserContext _userContext;
    private readonly ILoyaltyTriggersManager _loyaltyTriggersManager;

    private readonly Subject<SignUpViewModel.Parameter> _goToPersonalProfile = new();

    public PersonalProfileCheckViewModel(
        IUserContext userContext, ILoyaltyTriggersManager loyaltyTriggersManager)
    {
        _userContext = userContext;
        _loyaltyTriggersManager = loyaltyTriggersManager;
    }

    /// <summary>
    /// A null profile leaves the name empty, producing the greeting with nothing between the comma
    /// and the exclamation mark.
    /// </summary>
    public string Name => "Привет, " + _userContext.Profile?.FirstName + "!";
    public string PersonalDataWarningString => _loyaltyTriggersManager.PersonalDataWarningString;
    public string ContinueButtonTitle => "Продолжить";

    public IObservable<SignUpViewModel.Parameter> GoToPersonalProfileCommand
        => _goToPersonalProfile.Debounce(300);

    #region Handlers

    public void GoToPersonalProfile()
    {
        // A fresh parameter is built on every click with fixed arguments false and true, so the
        // screen passes no user-dependent state onward.
        _goToPersonalProfile.OnNext(new SignUpViewModel.Parameter(false, true));
    }

    #endregion
}    
