using Lanmerio.Common.Base;

namespace Lanmerio.Common.Home;

/// <summary>
/// Bottom sheet telling that the new loyalty program is available in the customer's region; its
/// text is static, so the view model only follows the screen's lifecycle.
/// </summary>
public class NewLoyaltyProgramAvailableViewModel : ScreenViewModel
{
}
