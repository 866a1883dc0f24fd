/*
 * Badge kinds with aliases. Promo, Discounted and Sale equal Discount (3), New equals NewProduct,
 * and Npo equals NPlusOne.
 */
namespace Lanmerio.Common.Ecom.Extensions
{
    public enum ProductBadge
    {
        Cashback,
        DelayedCashback,
        NPlusOne,
        Discount,
        Stamps,
        NewProduct,
        NpoPart,
        Promo = Discount,
        New = NewProduct,
        Discounted = Discount,
        Sale = Discount,
        Npo = NPlusOne
    }
}
