/*
 * Backs the screen shown after loyalty registration. Its message comes from the triggers manager,
 * and its two buttons push into subjects that observers read through debounced command properties.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.Triggers;

public class LoyaltySuccessfulRegistrationViewModel : ScreenViewModel
{
    private readonly ILoyaltyTriggersManager _loyaltyTriggersManager;

    private readonly Subject<Unit> _goToProfile = new();
    private readonly Subject<Unit> _startShoping = new();

    public LoyaltySuccessfulRegistrationViewModel(
        ILoyaltyTriggersManager loyaltyTriggersManager)
    {
        _loyaltyTriggersManager = loyaltyTriggersManager;
    }

    /// <summary>
    /// Not cached: every binding read asks the manager again, so the text reflects the manager's
    /// value at that moment.
    /// </summary>
    public string RegistrationSuccessfulString => _loyaltyTriggersManager.RegistrationSuccessfulString;
    public string StartShopingButtonTitle => "Начать покупки";
    public string GoToProfileButtonTitle => "Перейти в профиль";

    /// <summary>
    /// Each property read calls Debounce again over the subject, so observers should subscribe once
    /// and keep the result.
    /// </summary>
    public IObservable<Unit> GoToProfileCommand => _goToProfile.Debounce(300);
    public IObservable<Unit> StartShopingCommand => _startShoping.Debounce(300);

    #region Handlers

    public void GoToProfile()
    {
        _goToProfile.OnNext(Unit.Default);
    }

    public void StartShoping()
    {
        _startShoping.OnNext(Unit.Default);
    }

    #endregion
}
