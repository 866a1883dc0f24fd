/*
 * Supplies fixed Russian texts for a screen saying the order cannot be cancelled now: a title, an
 * explanation and a contact-support button label, with no state.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Navigation;

namespace Lanmerio.Common.Profile.Orders
{
    [RequiresAuthorization]
    public sealed class OrderCannotBeCanceledViewModel : ScreenViewModel
    {
        public OrderCannotBeCanceledViewModel()
        {
        }

        public string ScreenTitle => "Отмена заказа недоступна";

        public string DescriptionText => "К сожалению, сейчас мы не можем отменить ваш заказ";

        public string CallSupportButtonText => "Связаться с поддержкой";
    }
}
