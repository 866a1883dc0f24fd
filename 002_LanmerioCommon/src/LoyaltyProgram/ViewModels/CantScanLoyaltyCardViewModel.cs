using Lanmerio.Common.Base;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels;

/// <summary>
/// Bottom sheet with what to do when the card QR code can't be scanned; its content is in the
/// layout.
/// </summary>
public class CantScanLoyaltyCardViewModel : ScreenViewModel
{
    protected override string ScreenName => "loyalty_card_cant_scan";
}
