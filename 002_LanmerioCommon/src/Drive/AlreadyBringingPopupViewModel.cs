/*
 * Supplies fixed text for a popup: a title, a message that the order is assembled and arriving
 * soon, and a button label.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Ecom.Drive;

namespace Lanmerio.Common.Drive;

public class AlreadyBringingPopupViewModel : ScreenViewModel
{
    public AlreadyBringingPopupViewModel()
    {
    }

    public string Title => "Уже несём!";
    public string Message => "Заказ уже собран и совсем скоро окажется у вас";
    public string ButtonText => "Хорошо";
}
