/*
 * Carries the reattach type and the visual state to the reattached-card screen; State defaults to
 * VisualState.Default.
 */
using Lanmerio.Common.Common;
using Lanmerio.Common.LoyaltyProgram.Enums;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;

public class LoyaltyCardReattachPlasticCardNavigationParameter
{
    public LoyaltyCardReattachType ReattachType { get; set; }

    public VisualState State { get; set; } = VisualState.Default;
}
