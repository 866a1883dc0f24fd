/*
 * Checkout outcomes; PaymentCompleted is 0 and therefore the default.
 */
namespace Lanmerio.Common.Ecom.Cart.ViewModels
{
    public enum CheckoutSuccessType
    {
        PaymentCompleted = 0,
        OrderPlaced = 1,
        PaymentFailed = 2,
    }
}
