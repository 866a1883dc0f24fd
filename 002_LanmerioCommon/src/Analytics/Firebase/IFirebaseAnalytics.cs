/*
 * Declares the analytics events the app reports: cart changes, product and promotion views,
 * checkout, search, screens, buttons, purchases, popups and the game. Callers depend on this
 * interface, not on the implementation.
 */
using System.Collections.Generic;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.NewYearGame;

namespace Lanmerio.Common.Analytics.Firebase;

/// <summary>
/// Shop and screen events for the app analytics; implemented by CoreFirebaseAnalytics.
/// </summary>
public interface IFirebaseAnalytics
{
    void AddToCart(ProductOffer offer);
    /// <summary>
    /// The qty overloads pass an explicit quantity; the single-argument forms leave the amount to
    /// the implementation.
    /// </summary>
    void AddToCart(ProductOffer offer, double qty);
    void RemoveFromCart(ProductOffer offer);
    void RemoveFromCart(ProductOffer offer, double qty);
    void ViewProductCard(Product product);
    void ViewProductList(IReadOnlyList<ProductItemViewModel> products, int start, int end);
    void ViewPromotion(Promotion promotion);
    void ClickPromotion(Promotion promotion);
    void Checkout(FirebaseCheckoutProgress progress);
    void Search(string query);
    /// <summary>
    /// The optional string parameters here and in ButtonClick default to null, so callers can omit
    /// them.
    /// </summary>
    void Screen(string screenName, string parameter = null);
    void ManualScreenView(string screenName);
    void ButtonClick(string buttonName, string screenNameOptional = null);
    void SuccessfulPurchase(OrderDetailsDto[] orderDetails);
    void PopupClick(ExtraPromotion promotion);
    void PopupClose(ExtraPromotion promotion);
    void NewYearGamePlay(NewYearGamePlayPosition position, NewYearGamePlayType type);
}
