/*
 * Lists the two balance control kinds, Burning and Balance.
 */
namespace Lanmerio.Common.LoyaltyProgram.ViewModels.NewLoyaltyCard;

public enum BalanceControlType
{
    Burning,
    Balance
}
