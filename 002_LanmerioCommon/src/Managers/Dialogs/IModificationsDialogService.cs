/*
 * Declares a popup that shows the modifications of a Product.
 */
using Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Managers.Dialogs;

public interface IModificationsDialogService
{
    void ShowModificationsPopup(Product product);
}
