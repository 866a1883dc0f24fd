namespace Lanmerio.Common.LoyaltyProgram.Enums;

/// <summary>
/// Operation of a history entry as the app shows and filters it. Zero is both "undefined" and
/// the "all" filter.
/// </summary>
public enum QualifiedLoyaltyOperationType
{
    Undefined,
    Purchase,
    Order,
    OnlinePurchase,
    DelayedOnlinePurchase,
    PointsRecieved,
    PointsGivenAway,
    PointsCorrected,
    PointsExpired,
    StampsRecieved,
    StampsGivenAway,
    StampsCorrecred,
    StampsExpired,
    GamePoints,
    GameStamps,
    DelayedPoints,
    ReceiptAccruals,
    ReceiptAccrualsExpress,
    ReturnAccruedPurchase,
    ReturnAccruedPurchaseExpress,
    Increment,
    Decrement,
    ExpiredExchanged,
    ExpiredAccrued,
    Activation,
    Deactivation,
    ChargingExpressPointsCumbersomeTransactions,
    ReturnChargePointsBonusCumbersome,
    OriginalPurchaseCheque,
    CorrectedPurchaseCheque,
    Birthday,
    CardPromotion,
    CouponActivation,
    CouponUsage,
    Custom,
    Charity,
    CertificateIssue,
    AccrualByCertificate,
    ChargeUpByCash,
    LoyaltyCardBanning,
    LoyaltyCardUnBanning,
    All = Undefined
}
