/*
 * Contract for sending storefront events to the tracking service. In DigeneticaAnalytics every
 * method returns before the event is delivered, and it reports no success or failure.
 */
using Lanmerio.Common.Analytics.Digenetica.DTO;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;
using AsyncAwaitBestPractices;
using Lanmerio.Common.AdminTool;
using Newtonsoft.Json;

namespace Lanmerio.Common.Analytics.Digenetica;

internal interface IDigeneticaAnalytics
{
    void ViewHome();
    void ViewProduct(Product product, List<string> breadcrumbs);
    /// <summary>
    /// Takes only an id and a name, so the event has no breadcrumbs and is marked as available.
    /// </summary>
    void ViewProduct(long gimaId, string productName);
    void ViewProductsListing(long categoryId, int page, List<Product> products, List<string> breadcrumbs);
    void Search(string query, int page, List<Product> products);
    void ViewCart(decimal total, decimal subtotal, Guid cartId, List<ProductOffer> products);
    /// <summary>
    /// Sends product views for every ordered product, then one order event per order.
    /// </summary>
    void OrderSuccess(Guid cartId, OrderDetailsDto[] orderDetails);
}
