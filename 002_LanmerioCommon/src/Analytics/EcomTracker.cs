/*
 * Fans each ecommerce event out to the analytics backends that accept it: Firebase, RocketRetail,
 * MindboxSdk, Digenetica and AppMetrica. Methods forward their arguments synchronously in a fixed
 * order, except the AppMetrica purchase report, which runs on the thread pool. The backends differ
 * per event, so a method often calls only a subset, and several call AppMetrica alone.
 */
using Lanmerio.Common.Analytics.Digenetica;
using Lanmerio.Common.Analytics.Firebase;
using Lanmerio.Common.Analytics.MindboxSdk;
using Lanmerio.Common.Analytics.RocketRetail;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using AsyncAwaitBestPractices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Product = Lanmerio.Common.Ecom.ProducModels.Product;

namespace Lanmerio.Common.Analytics
{
    public class EcomTracker : IEcomTracker
    {
        private readonly IFirebaseAnalytics _firebase;
        private readonly IRocketRetailAnalytics _rocketRetail;
        private readonly IMindboxSdkAnalytics _mindboxSdk;
        private readonly IDigeneticaAnalytics _digenetica;
        private readonly AppMetrica _appMetrica;
        
        public EcomTracker(IFirebaseAnalytics firebase, IRocketRetailAnalytics rocketRetail, IMindboxSdkAnalytics mindboxSdk, IDigeneticaAnalytics digenetica, AppMetrica appMetrica)
        {
            _firebase = firebase;
            _rocketRetail = rocketRetail;
            _mindboxSdk = mindboxSdk;
            _digenetica = digenetica;
            _appMetrica = appMetrica;
        }

        /// <summary>
        /// Mindbox and Digenetica get no add-to-cart event, and AppMetrica receives the offer's own
        /// Qty as the added amount.
        /// </summary>
        public void AddToCart(ProductOffer offer)
        {
            _firebase.AddToCart(offer);
            
            _rocketRetail.AddToCart(offer);
            
            _appMetrica.AddToCart(offer, offer.Qty);
        }

        /// <summary>
        /// RocketRetail has no removal call here, so only Firebase and AppMetrica see removals.
        /// </summary>
        public void RemoveFromCart(ProductOffer offer)
        {
            _firebase.RemoveFromCart(offer);
            
            _appMetrica.RemoveFromCart(offer, offer.Qty);
        }
        
        public void ChangeQuantity(ProductOffer offer, double oldQty, double newQty)
        {
            // Delta is the size of the change in either direction: going from 2 to 5 gives 3,
            // reported as added, and going from 5 to 2 gives 3, reported as removed.
            double delta = Math.Abs(newQty - oldQty);
            if (newQty > oldQty) {
                _firebase.AddToCart(offer, delta);
                // RocketRetail gets only the offer, without the delta, and is told nothing when
                // the quantity drops.
                _rocketRetail.AddToCart(offer);
                _appMetrica.AddToCart(offer, delta);
            } else {
                // Equal quantities also reach this branch and report a removal with a delta of 0.
                _firebase.RemoveFromCart(offer, delta);
                _appMetrica.RemoveFromCart(offer, delta);
            }
        }

        /// <summary>
        /// Only AppMetrica records a product cell shown in a listing, tied to the screen it
        /// appeared on.
        /// </summary>
        public void ViewProductCellInListing(Product product, IYandexMetricaScreenViewModel screenViewModel)
        {
            _appMetrica.ProductCardView(product, screenViewModel);
        }
        
        
        public void ViewProduct(Product product, List<string> breadcrumbs)
        {
            _firebase.ViewProductCard(product);
            
            _rocketRetail.ViewProduct(product);

            _mindboxSdk.ViewProduct(product);

            _digenetica.ViewProduct(product, breadcrumbs);

            _appMetrica.ProductDetailScreenView(product);
        }
        
        public void ViewCategory(long categoryId)
        {
            _mindboxSdk.ViewCategory(categoryId);
        }

        public void ViewCategoryByPath(string categoryPath)
        {
            _rocketRetail.ViewCategoryByPath(categoryPath);
        }

        public void ViewCategoryListing(long categoryId, int page, List<Product> products, List<string> breadcrumbs)
        {
            _digenetica.ViewProductsListing(categoryId, page, products, breadcrumbs);
        }

        /// <summary>
        /// Firebase receives the literal query "empty" when no products were found, while
        /// RocketRetail always gets the real query. Digenetica is told only when there are results,
        /// and always as page 1.
        /// </summary>
        public void Search(string query, params Product[] products)
        {
            _firebase.Search(products.Length > 0 ? query : "empty");
            
            _rocketRetail.Search(query);
            
            if (products.Length > 0)
            {
                _digenetica.Search(query, page: 1, products: products.ToList());
            }
        }

        /// <summary>
        /// Firebase gets both a Cart screen view with null parameters and the Cart checkout step;
        /// OpenCheckoutScreen later reports the Checkout step.
        /// </summary>
        public void OnResumedCartScreen(decimal total, decimal subtotal, Guid cartId, List<ProductOffer> products)
        {
            _appMetrica.CartScreenView();
            
            _firebase.Screen("Cart", null);
            _firebase.Checkout(FirebaseCheckoutProgress.Cart);
            
            _digenetica.ViewCart(total, subtotal, cartId, products);
        }

        public void OpenEmptyCartScreenWithToCatalogueButton()
        {
            _appMetrica.OpenEmptyCartScreenWithToCatalogueButton();
        }

        public void TrackEmptyCartFavoritesShown()
        {
            _appMetrica.TrackEmptyCartFavoritesShown();
        }

        public void TrackEmptyCartRepeatLastOrderShown()
        {
            _appMetrica.TrackEmptyCartRepeatLastOrderShown();
        }

        public void OnEmptyCartScreenToCatalogueClick()
        {
            _appMetrica.OnEmptyCartScreenToCatalogueClick();
        }

        public void OnEmptyCartScreenToFavoritesClick()
        {
            _appMetrica.OnEmptyCartScreenToFavoritesClick();
        }

        public void OnEmptyCartScreenRepeatLastOrderClick()
        {
            _appMetrica.OnEmptyCartScreenRepeatLastOrderClick();
        }

        public void OpenCheckoutScreen()
        {
            _firebase.Checkout(FirebaseCheckoutProgress.Checkout);
            
            _appMetrica.CheckoutScreenView();
        }

        public void SuccessfulPurchase(Guid cartId, OrderDetailsDto[] orderDetails)
        {
            _firebase.SuccessfulPurchase(orderDetails);
            
            _rocketRetail.Order(orderDetails);
            
            _digenetica.OrderSuccess(cartId, orderDetails);
            
            // The AppMetrica report starts on the thread pool and is not awaited, and
            // SafeFireAndForget keeps its exceptions from reaching the caller. This method can
            // therefore return before AppMetrica finishes, after the other three backends have
            // been called synchronously.
            Task.Run(() => _appMetrica.SuccessPaymentScreenViewAsync(orderDetails)).SafeFireAndForget();
        }
    }
}
