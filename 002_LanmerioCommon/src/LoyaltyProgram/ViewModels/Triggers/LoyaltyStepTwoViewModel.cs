/*
 * Backs the second loyalty trigger screen. It greets the user, shows the item list the triggers
 * manager returns for this step, and offers the agreement info page or a move on to the personal
 * profile check. Start fills the bound list and count and then forces both notifications.
 * ContinueClick and GoToPersonalProfileCheck emit on the same subject, so either button reaches
 * GoToPersonalProfileCheckCommand.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.Triggers;

public class LoyaltyStepTwoViewModel : ScreenViewModel
{
    private readonly ILoyaltyTriggersManager _loyaltyTriggersManager;

    private readonly Subject<Unit> _continue = new();
    private readonly Subject<InfoPageViewModel.Parameter> _goToPrivacyLanmerioPay = new();
    private readonly Subject<Unit> _goToPersonalProfileCheck = new();
    private readonly IUserContext _userContext;

    public LoyaltyStepTwoViewModel(
        ILoyaltyTriggersManager loyaltyTriggersManager, IUserContext userContext)
    {
        _userContext = userContext;
        _loyaltyTriggersManager = loyaltyTriggersManager;
    }

    public string Name => "Привет, " + _userContext.Profile?.FirstName + "!";
    public string ContinueButtonTitle => "Продолжить";
    public string TermsOfUseButtonTitle => "Соглашение об использовании Ромашка Пэй";
    public string SkipButtonTitle => "Пропустить";
    public string PrivacyLanmerioPayButtonTitle => "Соглашение об использовании Ромашка Пэй";

    private int itemsCount;
    public int ItemsCount
    {
        get => itemsCount;
        set
        {
            if (itemsCount == value)
                return;
            itemsCount = value;
            RaisePropertyChanged(nameof(ItemsCount));
        }
    }
    
    private List<string>? itemsCollection;
    public List<string>? ItemsCollection
    {
        get => itemsCollection;
        set
        {
            // Reference comparison, so a changed but identical list instance is not re-announced.
            if (Equals(itemsCollection, value))
                return;
            itemsCollection = value;
            RaisePropertyChanged(nameof(ItemsCollection));
        }
    }
    
    public IObservable<Unit> ContinueCommand => _continue.Debounce(300);
    public IObservable<Unit> GoToPersonalProfileCheckCommand => _goToPersonalProfileCheck.Debounce(300);
    /// <summary>
    /// Emits a parameter that always asks for the LanmerioPayAgreement info type, created anew on
    /// each click.
    /// </summary>
    public IObservable<InfoPageViewModel.Parameter> GoToPrivacyLanmerioPayCommand => _goToPrivacyLanmerioPay.Debounce(300);

    public override async Task Start()
    {
        await base.Start();
        // Unlike step one, this call takes no source, so the items depend only on the manager's
        // own state.
        ItemsCollection = _loyaltyTriggersManager.ShowStepTwoLoyalty();
        // Assumes a non-null list; a null result would fail here before any notification is
        // raised.
        ItemsCount = ItemsCollection.Count;
        // Re-raised unconditionally, because an unchanged count such as 0 would otherwise stay
        // silent after the setter's early return.
        RaisePropertyChanged(nameof(ItemsCollection));
        RaisePropertyChanged(nameof(ItemsCount));
    }

    #region Handlers

    public void ContinueClick()
    {
        // Routed through the profile-check subject, so Continue and the profile-check button lead
        // to the same destination.
        GoToPersonalProfileCheck();
    }
    
    public void GoToPersonalProfileCheck()
    {
        _goToPersonalProfileCheck.OnNext(Unit.Default);
    }

    public void GoToPrivacyLanmerioPay()
    {
        _goToPrivacyLanmerioPay.OnNext(new InfoPageViewModel.Parameter(InfoType.LanmerioPayAgreement));
    }

    #endregion
}
