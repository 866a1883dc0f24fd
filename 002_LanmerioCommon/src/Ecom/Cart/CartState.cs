/*
 * Three cart states; Offline is 0 and therefore the default value.
 */
using Lanmerio.Common.Ecom.Cart.Managers;

namespace Lanmerio.Common.Ecom.Cart
{
    public enum CartState
    {
        Offline = 0,
        InSync = 1,
        Online = 2
    }
}
