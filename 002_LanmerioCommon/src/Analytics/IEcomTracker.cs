/*
 * Commerce tracking calls made from the UI: cart changes, product, category and listing views,
 * search, the cart and checkout screens, purchases and the empty-cart screen. All methods return
 * void.
 */
using System;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.DTO;
using System.Collections.Generic;

namespace Lanmerio.Common.Analytics
{
	public interface IEcomTracker
	{
		void AddToCart(ProductOffer offer);
		void RemoveFromCart(ProductOffer offer);

		/// <summary>
		/// Both the old and the new quantity are passed as doubles, for example 2 and 5 for a rise
		/// of three.
		/// </summary>
		void ChangeQuantity(ProductOffer offer, double oldQty, double newQty);

		void ViewProductCellInListing(Product product, IYandexMetricaScreenViewModel screenViewModel);

		void ViewProduct(Product product, List<string> breadcrumbs);

        void ViewCategory(long categoryId);
        void ViewCategoryByPath(string categoryPath);

        void ViewCategoryListing(long categoryId, int page, List<Product> products, List<string> breadcrumbs);

        /// <summary>
        /// Search takes params, so it can be called with no products, which passes an empty array.
        /// </summary>
        void Search(string query, params Product[] products);

		void OnResumedCartScreen(decimal total, decimal subtotal, Guid cartId, List<ProductOffer> products);

		void OpenCheckoutScreen();

		void SuccessfulPurchase(Guid cartId, OrderDetailsDto[] orderDetails);

		void OpenEmptyCartScreenWithToCatalogueButton();

		void TrackEmptyCartFavoritesShown();
		
		void TrackEmptyCartRepeatLastOrderShown();
		
		void OnEmptyCartScreenToCatalogueClick();
		
		void OnEmptyCartScreenToFavoritesClick();
		
		void OnEmptyCartScreenRepeatLastOrderClick();
	}
}
