/*
 * A confirmation dialog for unsubscribing from product availability notifications, which supplies
 * fixed texts and refuses navigation away from itself.
 */
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Ecom.Products
{
    public class UnsubscribeProductViewModel : ScreenViewModel
    {
        public string Title => "Отменить подписку на товар?";

        public string Message => "Вы уверены, что хотите отписаться от уведомлений о наличии товара?";

        public string YesButtonText => "Да, отписаться";
        
        public string NoButtonText => "Нет, оставить";
        

        /// <summary>
        /// Returns Impossible on every call, whatever the state.
        /// </summary>
        public override Navigation.NavigationPossibilityType OnNavigateFrom()
        {
            return Navigation.NavigationPossibilityType.Impossible;
        }
    }
}
