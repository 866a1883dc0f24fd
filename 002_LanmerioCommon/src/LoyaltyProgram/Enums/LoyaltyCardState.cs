namespace Lanmerio.Common.LoyaltyProgram.Enums;

/// <summary>
/// What the app makes of the card status: no card rolled out yet, blocked, or usable.
/// </summary>
public enum LoyaltyCardState
{
    NotRollout,
    Blocked,
    Active
}
