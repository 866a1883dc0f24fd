namespace Lanmerio.Common.LoyaltyProgram.Enums;

/// <summary>
/// Kind of balance points are sent from; the Android screens name the same two kinds
/// LoyaltyPoints/BalancePoints and PartnerStamps.
/// </summary>
public enum LoyaltyPointType
{
    Points,
    Stamps,
    LoyaltyPoints = Points,
    BalancePoints = Points,
    PartnerStamps = Stamps
}
