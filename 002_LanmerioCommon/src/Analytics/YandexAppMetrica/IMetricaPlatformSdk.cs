/*
 * Declares the platform reporting calls AppMetrica makes for screen views, product cards and
 * details, cart changes, checkout and purchase. It also provides a helper that turns a product's
 * category codes into a list of names. Store, search query and coupon default to null where
 * optional.
 */
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Analytics.YandexAppMetrica;
/// <summary>
/// <para> AndroidMetrica - <see href="https://appmetrica.yandex.ru/docs/mobile-sdk-dg/android/push/ecommerce-android.html">ecommerce-android.html</see></para>
/// <para> IosMetrica - <see href="https://appmetrica.yandex.ru/docs/mobile-sdk-dg/ios/push/ecommerce-ios.html">ecommerce-ios.html</see></para>
/// </summary>
public interface IMetricaPlatformSdk
{
    void InitMetrica();
    void ReportShowScreen(string screenName, string? storeAfilNumber = null, string? searchQuery = null);
    void ReportProductCardEvent(Product product, string screenName, string? storeAfilNumber = null, string? searchQuery = null);
    void ReportProductDetails(Product product, string screenName, string? storeAfilNumber = null, string? searchQuery = null);
    void ReportAddCartItem(ProductOffer product, double diff, string screenName, string? storeAfilNumber = null, string? searchQuery = null);
    void ReportRemoveCartItem(ProductOffer product, double diff, string screenName, string? storeAfilNumber = null, string? searchQuery = null);
    /// <summary>
    /// Called once per order at checkout with that order's items; store and receive method are
    /// required here.
    /// </summary>
    void ReportBeginCheckout(string orderNumber, IReadOnlyList<ProductOffer> products
        , string screenName, string storeAfilNumber
        , string receiveMethodId);
    void ReportPurchase(string orderNumber, IReadOnlyList<ProductOffer> products
        , string screenName, string storeAfilNumber
        , string receiveMethodId, string coupon = null);

    /// <summary>
    /// Drops codes whose Name is null or empty and keeps the rest in order; null CategoryCodes
    /// gives an empty array. Names Dairy, "", Milk give [Dairy, Milk].
    /// </summary>
    protected static string[] GetCategoryPath(ProductOffer product)
        => (product.CategoryCodes ?? new List<CategoryCodeDto>()).Where(i => !string.IsNullOrEmpty(i.Name))
            .Select(i => i.Name).ToArray();

    /// <summary>
    /// Same path rule applied to a Product.
    /// </summary>
    protected static string[] GetCategoryPath(Product product)
        => (product.CategoryCodes ?? new List<CategoryCodeDto>()).Where(i => !string.IsNullOrEmpty(i.Name))
            .Select(i => i.Name).ToArray();
}
