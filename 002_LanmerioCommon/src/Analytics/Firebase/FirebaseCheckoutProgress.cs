/*
 * Numbers the checkout steps in order, from Cart as 1 to Thanks as 5.
 */
namespace Lanmerio.Common.Analytics.Firebase
{
    public enum FirebaseCheckoutProgress
    {
        Cart = 1,
        Sign = 2,
        Checkout = 3,
        CheckoutPay = 4,
        Thanks = 5
    }
}
