/*
 * Builds the success screen text for points or stamps sent to a phone number. PointType and
 * PhoneNumber are exposed as they are for binding. The title declines the point word in the
 * accusative for the sent amount.
 */
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Extensions;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.AccomplishedTransfer;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer;

public class LoyaltyPointsSentToNumberNavigationParameter
{
    /// <summary>
    /// availableAmount is a string, so the balance arrives already formatted by the caller.
    /// </summary>
    public LoyaltyPointsSentToNumberNavigationParameter(LoyaltyPointType pointType, string phoneNumber, int amount, string availableAmount)
    {
        PointType = pointType;
        PhoneNumber = phoneNumber;
        Amount = amount;
        AvailableAmount = availableAmount;
    }

    public LoyaltyPointType PointType { get; }
    public string PhoneNumber { get; }
    public int Amount { get; }
    /// <summary>
    /// Shown as given, with no declension, in CurrentBalanceLabel.
    /// </summary>
    public string AvailableAmount { get; }
}

public class LoyaltyPointsSentToNumberViewModel : BaseLoyaltyPointsSentSuccessViewModel
{
    private readonly LoyaltyPointsSentToNumberNavigationParameter _navigationParameter;

    public LoyaltyPointsSentToNumberViewModel(
        LoyaltyPointsSentToNumberNavigationParameter navigationParameter,
        ILoyaltyManager loyaltyManager) : base(loyaltyManager)
    {
        _navigationParameter = navigationParameter;
    }

    public LoyaltyPointType PointType => _navigationParameter.PointType;
    public string PhoneNumber => _navigationParameter.PhoneNumber;

    public string OperationTitle =>
        $"Вы перевели {_navigationParameter.Amount} {StringHelpers.GetLoyaltyPointsDeclinedAccusative(_navigationParameter.Amount, _navigationParameter.PointType, false)} получателю с номером телефона {PhoneNumber}";

    /// <summary>
    /// Because the balance is a preformatted string, no point word is appended here.
    /// </summary>
    public string CurrentBalanceLabel => $"На вашем счету {_navigationParameter.AvailableAmount}";

    protected override string ScreenName => "loyality_transfer_success_screen";
}
