namespace Lanmerio.Common.LoyaltyProgram.Enums;

/// <summary>
/// Why a card is being (re)attached, which picks the texts of the reattach screens.
/// </summary>
public enum LoyaltyCardReattachType
{
    None,
    CREATE,
    AfterBlock,
    BlockAndReatach,
    ReattachPlastic,
    ReattachVirtual
}
