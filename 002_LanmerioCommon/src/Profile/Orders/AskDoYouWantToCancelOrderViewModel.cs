/*
 * Supplies fixed Russian texts for a screen asking whether to cancel an order: its title and the
 * proceed and decline button labels, with no state.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Navigation;

namespace Lanmerio.Common.Profile.Orders
{
    [RequiresAuthorization]
    public sealed class AskDoYouWantToCancelOrderViewModel : ScreenViewModel
    {
        public AskDoYouWantToCancelOrderViewModel()
        {
        }

        public string ScreenTitle => "Хотите отменить заказ?";

        public string ProceedButtonText => "Да, отменить";

        public string CancelButtonText => "Нет, оставить";
    }
}
