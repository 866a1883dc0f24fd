/*
 * Immutable carrier for a received points transfer. It holds the point type, sender, amount and
 * available amount, all set once in the constructor behind get-only properties.
 */
using Lanmerio.Common.LoyaltyProgram.Enums;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer;

public class LoyaltyPointsReceivedNavigationParameter
{
    public LoyaltyPointsReceivedNavigationParameter(LoyaltyPointType pointType, string sender, int amount, int availableAmount)
    {
        PointType = pointType;
        Sender = sender;
        Amount = amount;
        AvailableAmount = availableAmount;
    }

    public LoyaltyPointType PointType { get; }
    public string Sender { get; }
    public int Amount { get; }
    public int AvailableAmount { get; }
}
