/*
 * Callbacks for a quantity dialog. Manual entry passes the raw quantity text with its alias, and
 * the done handler is awaitable.
 */
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using System.Threading.Tasks;

namespace Lanmerio.Common.Ecom
{
    public interface IShowQtyDialog
    {
        void OnQtyEnteredManually(ProductItemViewModel itemViewModel, string newQtyWithAlias);

        Task OnChangeQtyDoneButtonClick(ProductItemViewModel cartItemViewModel);
    }
}
