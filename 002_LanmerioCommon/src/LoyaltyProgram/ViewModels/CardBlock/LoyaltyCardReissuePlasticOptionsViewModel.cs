/*
 * Dialog model shown when the user already has a card. Its only action emits a parameter with
 * ReattachPlastic through a subject, exposed with Debounce(300), so the view can open the
 * plastic-card reattach screen. No handler is defined here for the dismiss text.
 */
using System;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.CardBlock;

public class LoyaltyCardReissuePlasticOptionsViewModel: ScreenViewModel
{
    private readonly Subject<LoyaltyCardReattachPlasticCardNavigationParameter> _navigateToReattachPlastic = new();
    
    public string ScreenTitle => "Так-тааак...";
    public string ScreenDialogMessage => "У вас уже есть карта АШАН!\n\nХотите добавить новую карту?";
    public string DismissButtonText => "Отмена";
    public string WantANewCardButtonText => "Добавить новую карту";

    /// <summary>
    /// Each access applies Debounce to the same subject. Emissions reach only views subscribed at
    /// the time of the tap.
    /// </summary>
    public IObservable<LoyaltyCardReattachPlasticCardNavigationParameter> NavigateToReattachPlasticCommand =>
        _navigateToReattachPlastic.Debounce(300);

    public void OnWantANewCardSelected()
    {
        // A new parameter object is created on every tap, always with ReattachPlastic.
        _navigateToReattachPlastic.OnNext(new LoyaltyCardReattachPlasticCardNavigationParameter()
        {
            ReattachType = LoyaltyCardReattachType.ReattachPlastic,
        });
    }
}
