/*
 * Only the values 1 and 5 exist here; in DiscountType, 5 means PromoCode.
 */
namespace Lanmerio.Common.Ecom.DTO;

public enum CheckoutDiscountType
{
    Product = 1,
    Delivery = 5
}
