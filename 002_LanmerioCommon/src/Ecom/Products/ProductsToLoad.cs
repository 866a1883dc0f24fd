namespace Lanmerio.Common.Ecom.Products;

/// <summary>
/// Which product list a products screen loads; Promotion and Cashback are other names of
/// ByPromoOnly and ByCashbackAvailable.
/// </summary>
public enum ProductsToLoad
{
    ByCategory,
    ByBrand,
    ByPromoOnly,
    ByCashbackAvailable,
    Promotion = ByPromoOnly,
    Cashback = ByCashbackAvailable
}
