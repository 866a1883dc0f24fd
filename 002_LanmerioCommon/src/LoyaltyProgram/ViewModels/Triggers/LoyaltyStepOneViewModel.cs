/*
 * Backs the first loyalty trigger screen. It greets the user by first name, asks the triggers
 * manager for the text items matching the caller's trigger source, and exposes them to the view.
 * ItemsCollection and ItemsCount stay empty until Start runs. The two click handlers push into
 * private subjects, and observers receive them through the debounced Command properties.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.Triggers;

public class LoyaltyStepOneViewModel : ScreenViewModel
{
    /// <summary>
    /// Carries the trigger source chosen by the opener of this screen; Start hands it to the
    /// manager to pick which items are shown.
    /// </summary>
    public class Parameter
    {
        public Parameter(LoyaltyTriggerSource source)
        {
            Source = source;
        }
        
        public LoyaltyTriggerSource Source { get; private set; }
    }

    private readonly ILoyaltyTriggersManager _loyaltyTriggersManager;
    private readonly IUserContext _userContext;
    private readonly Parameter _parameter;

    private readonly Subject<Unit> _continue = new();
    private readonly Subject<InfoPageViewModel.Parameter> _goToPrivacyLanmerioPay = new();

    public LoyaltyStepOneViewModel(Parameter parameter, ILoyaltyTriggersManager loyaltyTriggersManager, IUserContext userContext)
    {
        _parameter = parameter;
        _loyaltyTriggersManager = loyaltyTriggersManager;
        _userContext = userContext;
    }

    /// <summary>
    /// With no profile, FirstName is null, and C# concatenation treats null as empty, so the
    /// greeting still builds without a name.
    /// </summary>
    public string WelcomeText => "Привет, " + _userContext.Profile?.FirstName + "!";
    public string ContinueButtonTitle => "Понятно";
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
            // The static Equals compares list references, so assigning the same instance after
            // changing its contents raises no notification.
            if (Equals(itemsCollection, value))
                return;
            itemsCollection = value;
            RaisePropertyChanged(nameof(ItemsCollection));
        }
    }

    /// <summary>
    /// Each read of the property calls Debounce again over the same subject, so a subscriber should
    /// keep the observable it received.
    /// </summary>
    public IObservable<Unit> ContinueCommand => _continue.Debounce(300);
    public IObservable<InfoPageViewModel.Parameter> GoToPrivacyLanmerioPayCommand => _goToPrivacyLanmerioPay.Debounce(300);

    public override async Task Start()
    {
        await base.Start();
        ItemsCollection = _loyaltyTriggersManager.ShowStepOneLoyalty(_parameter.Source);
        // Count is read without a null check, so the manager must return a list here.
        ItemsCount = ItemsCollection.Count;
        // The setters skip notification when the value looks unchanged, for example an empty list
        // leaving ItemsCount at 0, so both events are raised again to make sure the view
        // refreshes.
        RaisePropertyChanged(nameof(ItemsCollection));
        RaisePropertyChanged(nameof(ItemsCount));
    }
    
    #region Handlers

    public void ContinueClick()
    {
        _continue.OnNext(Unit.Default);
    }

    public void GoToPrivacyLanmerioPay()
    {
        _goToPrivacyLanmerioPay.OnNext(new InfoPageViewModel.Parameter(InfoType.LanmerioPayAgreement));
    }

    #endregion
}
