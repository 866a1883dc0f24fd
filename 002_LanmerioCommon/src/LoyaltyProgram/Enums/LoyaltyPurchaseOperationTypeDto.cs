namespace Lanmerio.Common.LoyaltyProgram.Enums;

/// <summary>
/// Operation of a purchase history entry, read from the backend's short code by
/// LoyaltyPurchaseOperationTypeConverter.
/// </summary>
public enum LoyaltyPurchaseOperationTypeDto
{
    Undefined,
    Purchase,
    PurchaseReturn,
    PointsIncome,
    PointsExpiration,
    Order
}
