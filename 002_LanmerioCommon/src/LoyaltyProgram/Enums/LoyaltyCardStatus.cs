namespace Lanmerio.Common.LoyaltyProgram.Enums;

/// <summary>
/// Card status; names match the status strings of the balance reply.
/// </summary>
public enum LoyaltyCardStatus
{
    None,
    Active,
    Blocked,
    Virtual,
    NotRollout,
    SilentRollout,
    NotAssociated,
    AssociatedOnCancelledAccount,
    ClosedByFraud,
    PromoLogin,
    NeedRegistration
}
