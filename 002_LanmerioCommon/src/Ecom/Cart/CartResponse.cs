/*
 * Pairs a cart DTO with a flag telling whether the basket changed.
 */
using Lanmerio.Common.Ecom.DTO;

namespace Lanmerio.Common.Ecom.Cart
{
    public class CartResponse
    {
        public CartDto Cart { get; set; }
        public bool WasBasketChanged { get; set; }
    }
}
