/*
 * Empty response type for clearing the cart; Json.NET ignores whatever the body contains.
 */
using CS = Lanmerio.Common.Ecom.Cart;

namespace Lanmerio.Common.Ecom.DTO
{
    public class CartClearResponseDto
    {
    }
}
