/*
 * Builds the success screen text for a transfer of points to a charity fund. The parameter class
 * carries the sent amount and the remaining balance as integers. The view model combines a
 * thank-you line and a balance sentence into Description. Unlike the other transfer screens, it
 * always uses LoyaltyPointType.Points when declining the point word.
 */
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Extensions;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.AccomplishedTransfer;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer;

public class LoyaltyPointsSentToCharityNavigationParameter
{
    public LoyaltyPointsSentToCharityNavigationParameter(int amount, int availableAmount)
    {
        Amount = amount;
        AvailableAmount = availableAmount;
    }

    public int Amount { get; }
    public int AvailableAmount { get; }
}

public class LoyaltyPointsSentToCharityViewModel : BaseLoyaltyPointsSentSuccessViewModel
{
    private readonly LoyaltyPointsSentToCharityNavigationParameter _navigationParameter;

    public LoyaltyPointsSentToCharityViewModel(
        LoyaltyPointsSentToCharityNavigationParameter navigationParameter,
        ILoyaltyManager loyaltyManager) : base(loyaltyManager)
    {
        _navigationParameter = navigationParameter;
    }

    public string OperationTitle =>
        $"Вы перевели {_navigationParameter.Amount} {StringHelpers.GetLoyaltyPointsDeclined(_navigationParameter.Amount, LoyaltyPointType.Points, false)} в благотворительный фонд АШАН!";

    /// <summary>
    /// Puts a blank line between the thank-you text and the balance sentence.
    /// </summary>
    public string Description => $"{ThanksForCharityLabel}{"\n\n"}{CurrentBalanceLabel}";

    private string ThanksForCharityLabel => "Спасибо, что делаете добро!";
    private string CurrentBalanceLabel => GetCurrentBalanceString();
    /// <summary>
    /// Uses the same screen name string as the number-transfer success screen.
    /// </summary>
    protected override string ScreenName => "loyality_transfer_success_screen";

    /// <summary>
    /// All three word choices are driven by the same remaining balance, so the verb, the point word
    /// and the adjective agree with one count. Each GrammarHelper.DeclineNoun call receives three
    /// word forms to choose from.
    /// </summary>
    private string GetCurrentBalanceString()
    {
        var availableBalance = _navigationParameter.AvailableAmount;
        var availableBalanceFormat = StringHelpers.GetLoyaltyPointsDeclined(availableBalance, LoyaltyPointType.Points, false);
        var availableBalanceLabelString =
            GrammarHelper.DeclineNoun(availableBalance, "остался", "осталось", "осталось");
        var availableForTransferLabel = GrammarHelper.DeclineNoun(availableBalance, "доступный", "доступных", "доступных");
        return
            $"{"У вас"} {availableBalanceLabelString} {availableBalance} {availableBalanceFormat} на счете, {availableForTransferLabel} для перевода";
    }
}
