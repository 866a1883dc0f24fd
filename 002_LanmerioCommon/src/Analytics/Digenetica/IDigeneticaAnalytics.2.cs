/*
 * Analytics calls for the shop flow: home, product and listing views, search pages, cart views and
 * finished orders. All return void, so callers get no result back, and breadcrumbs are passed as
 * plain string lists.
 */
using System.Collections.Generic;
using Refit;
using Lanmerio.Common.Ecom.Cart;
using System;
using System.Net.Http;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.DTO;
using System.Net.Http.Json;
using System.Text.Json;

namespace Lanmerio.Common.Analytics.Digenetica
{
    public interface IDigeneticaAnalytics
    {
        void ViewHome();
        void ViewProduct(Product product, List<string> breadcrumbs);
        void ViewProductsListing(long categoryId, int page, List<Product> products, List<string> breadcrumbs);
        void Search(string query, int page, List<Product> products);
        void ViewCart(decimal total, decimal subtotal, Guid cartId, List<ProductOffer> products);
        void OrderSuccess(Guid cartId, OrderDetailsDto[] orderDetails);
    }
}
