/*
 * Card details screen for employees. The view binds the fixed texts and calls the On… methods on
 * taps. It subscribes to two navigation streams: one for info pages, which carry either the
 * loyalty rules or the privileges club, and one for the card block options.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels;

/// <summary>
/// Card details for employees: their own programme rules and privileges club, and blocking the
/// card.
/// </summary>
public class LoyaltyCardDetailsEmployeeViewModel : ScreenViewModel
{
    /// <summary>
    /// The subjects stay private; the view sees them only through the debounced properties.
    /// </summary>
    private readonly Subject<InfoPageViewModel.Parameter> _navigateToInfoPage = new();
    private readonly Subject<Unit> _navigateToCardBlockOptions = new();

    protected override string ScreenName => "loyalty_card_details_employee";

    /// <summary>
    /// Debounced, so quick repeated taps lead to one navigation. The getter builds a new observable
    /// on each read, so every subscription gets its own debounce.
    /// </summary>
    public IObservable<InfoPageViewModel.Parameter> NavigateToInfoPageCommand => _navigateToInfoPage.Debounce(300);

    public IObservable<Unit> NavigateToCardBlockOptionsCommand => _navigateToCardBlockOptions.Debounce(300);

    public string ScreenTitle => "Карта сотрудника";

    public string InfoTitle => "Программа лояльности для сотрудников";

    public AttributedText InfoText => new("Показывайте карту на кассе, чтобы получать {0} и пользоваться привилегиями сотрудника", "повышенные баллы");

    public string LoyaltyRulesText => "Правила программы лояльности";

    public string PrivilegesClubText => "Клуб привилегий";

    public string BlockCardButtonText => "Заблокировать карту";

    public void OnOpenLoyaltyRules()
    {
        _navigateToInfoPage.OnNext(new InfoPageViewModel.Parameter(InfoType.EmployeesLoyaltyPolicy));
    }

    public void OnOpenPrivilegesClub()
    {
        _navigateToInfoPage.OnNext(new InfoPageViewModel.Parameter(InfoType.EmployeesLoyaltyPrivileges));
    }

    public void OnBlockCardSelected()
    {
        // The analytics click is logged before the navigation is signalled.
        AppAnalytics.Firebase.ButtonClick("loyality_tap_on_block_card", ScreenName);
        _navigateToCardBlockOptions.OnNext(Unit.Default);
    }
}
