namespace Lanmerio.Common.LoyaltyProgram.Enums;

/// <summary>
/// Screen a loyalty trigger popup is shown from.
/// </summary>
public enum LoyaltyTriggerSource
{
    Home,
    Cashback
}
