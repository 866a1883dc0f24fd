/*
 * Implements the Firebase, Mindbox and AppMetrica analytics interfaces. Every method has an empty
 * body, so any call the app code makes is dropped without side effects. TestApp registers the
 * class with RegisterMany as a singleton, so the one instance answers for all the interfaces it
 * implements.
 */
using System.Collections.Generic;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics.Firebase;
using Lanmerio.Common.Analytics.MindboxSdk;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.NewYearGame;
using Product = Lanmerio.Common.Ecom.ProducModels.Product;

namespace Lanmerio.Tests.Core
{
    /// <summary>The platform analytics SDKs the head registers: nothing is reported from the tests.</summary>
    internal sealed class SilentAnalytics : IFirebaseAnalytics, IMindboxPlatformSdk, IMetricaPlatformSdk
    {
        /// <summary>
        /// The overloads with and without a quantity both do nothing, so a test does not depend on
        /// which one the cart code calls.
        /// </summary>
        public void AddToCart(ProductOffer offer) { }
        public void AddToCart(ProductOffer offer, double qty) { }
        public void RemoveFromCart(ProductOffer offer) { }
        public void RemoveFromCart(ProductOffer offer, double qty) { }
        /// <summary>
        /// The product and promotion arguments are never read, so a null or partly built model
        /// passes through without error.
        /// </summary>
        public void ViewProductCard(Product product) { }
        public void ViewProductList(IReadOnlyList<ProductItemViewModel> products, int start, int end) { }
        public void ViewPromotion(Promotion promotion) { }
        public void ClickPromotion(Promotion promotion) { }
        /// <summary>
        /// The checkout progress is ignored, so checkout flows can run through every step without
        /// any event being kept.
        /// </summary>
        public void Checkout(FirebaseCheckoutProgress progress) { }
        public void Search(string query) { }
        /// <summary>
        /// Optional parameters are kept as the interface declares them, so callers that leave them
        /// out still bind to this method.
        /// </summary>
        public void Screen(string screenName, string parameter = null) { }
        public void ManualScreenView(string screenName) { }
        public void ButtonClick(string buttonName, string screenNameOptional = null) { }
        /// <summary>
        /// The order details array is never enumerated, so an empty or null array is accepted.
        /// </summary>
        public void SuccessfulPurchase(OrderDetailsDto[] orderDetails) { }
        public void PopupClick(ExtraPromotion promotion) { }
        public void PopupClose(ExtraPromotion promotion) { }
        public void NewYearGamePlay(NewYearGamePlayPosition position, NewYearGamePlayType type) { }

        /// <summary>
        /// The previous device id is ignored and nothing is stored, so no state carries from one
        /// test to the next through this object.
        /// </summary>
        public void Init(string previousDeviceUuid) { }
        /// <summary>
        /// The JSON body is neither parsed nor sent anywhere.
        /// </summary>
        public void ExecuteAsyncOperation(string operationSystemName, string operationBodyJson) { }

        /// <summary>
        /// Metrica initialisation does nothing, so the report methods below can be called at any
        /// point without any earlier setup.
        /// </summary>
        public void InitMetrica() { }
        public void ReportShowScreen(string screenName, string storeAfilNumber = null, string searchQuery = null) { }
        public void ReportProductCardEvent(Product product, string screenName, string storeAfilNumber = null, string searchQuery = null) { }
        public void ReportProductDetails(Product product, string screenName, string storeAfilNumber = null, string searchQuery = null) { }
        /// <summary>
        /// The quantity difference and the screen context are discarded, so cart changes in tests
        /// leave no analytics trace.
        /// </summary>
        public void ReportAddCartItem(ProductOffer product, double diff, string screenName, string storeAfilNumber = null, string searchQuery = null) { }
        public void ReportRemoveCartItem(ProductOffer product, double diff, string screenName, string storeAfilNumber = null, string searchQuery = null) { }
        /// <summary>
        /// The product lists are never enumerated, so null or empty lists and any receive method id
        /// are accepted.
        /// </summary>
        public void ReportBeginCheckout(string orderNumber, IReadOnlyList<ProductOffer> products, string screenName, string storeAfilNumber, string receiveMethodId) { }
        public void ReportPurchase(string orderNumber, IReadOnlyList<ProductOffer> products, string screenName, string storeAfilNumber, string receiveMethodId, string coupon = null) { }
    }
}
