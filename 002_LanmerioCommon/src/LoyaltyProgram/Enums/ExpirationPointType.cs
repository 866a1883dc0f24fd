namespace Lanmerio.Common.LoyaltyProgram.Enums;

/// <summary>
/// Point type of a balance entry as the loyalty service sends it.
/// </summary>
public enum ExpirationPointType
{
    Points,
    EPoints,
    Stamps,
    RegularPoint = Points,
    PromoPoints = Stamps
}
