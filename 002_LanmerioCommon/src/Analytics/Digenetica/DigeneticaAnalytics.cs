/*
 * Builds tracking events for the home, product, listing, search, cart and order screens and posts
 * them as JSON without waiting. Each public method gets a DTO from GetBaseEventDTO, which fills
 * session, user, region, key and channel from the contexts. The method then sets its own fields
 * and passes the DTO to SendEvent. SendEvent drops the event unless the admin config enables
 * tracking. Otherwise it serializes and posts the event on a pool thread and ignores any failure.
 */
using System.Runtime.CompilerServices;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.PersonalCabinet;
using AsyncAwaitBestPractices;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics.Digenetica.DTO;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Extensions;
using Newtonsoft.Json;

namespace Lanmerio.Common.Analytics.Digenetica;

internal class DigeneticaAnalytics : IDigeneticaAnalytics
{
    /// <summary>
    /// Sent as the apiKey field of every event.
    /// </summary>
    private const string API_KEY = "YOUR_DIGINETICA_API_KEY";
    private const string CHANNEL = "MOBILE_APP";
    private readonly IDigeneticaApi _api;
    private readonly IUserContext _userContext;
    private readonly IEcomContext _ecomContext;
    private readonly IAdminContext _adminContext;
    
    public DigeneticaAnalytics(IDigeneticaApi api, IUserContext userContext, IEcomContext ecomContext, IAdminContext adminContext)
    {
        _api = api;
        _userContext = userContext;
        _ecomContext = ecomContext;
        _adminContext = adminContext;
    }
    
    public void ViewHome()
    {
        var baseDTO = GetBaseEventDTO<BaseEventDTO>("HOME_PAGE_VIEW");
        SendEvent(baseDTO);
    }

    public void ViewProduct(Product product, List<string> breadcrumbs)
    {
        var dto = GetBaseEventDTO<ProductDetailsDTO>("PRODUCT_VIEW");
        // A missing stock record counts as zero, so the product is reported as unavailable.
        dto.Availability = (product.Stock?.Qty ?? 0) > 0;
        dto.ProductId = product.GimaId ?? string.Empty;
        dto.Breadcrumbs = breadcrumbs;
        dto.ProductName = product.Title ?? "";

        SendEvent(dto);
    }
    
    public void ViewProduct(long gimaId,string productName)
    {
        var dto = GetBaseEventDTO<ProductDetailsDTO>("PRODUCT_VIEW");
        // No stock is known here, so the product is always reported as available; OrderSuccess
        // calls this for every ordered product.
        dto.Availability = true;
        dto.ProductId = gimaId.ToString();
        dto.ProductName = productName;

        SendEvent(dto);
    }

    public void ViewProductsListing(long categoryId, int page, List<Product> products, List<string> breadcrumbs)
    {
        var dto = GetBaseEventDTO<CategoryDTO>("CATEGORY_VIEW");
        dto.Page = page.ToString();
        dto.CategoryId = categoryId.ToString();
        // A missing GimaId becomes an empty string, so the list keeps one entry per product.
        dto.ProductIds = products.Select(p => p.GimaId ?? string.Empty).ToList();
        dto.Breadcrumbs = breadcrumbs;
        
        SendEvent(dto);   
    }

    public void Search(string query, int page, List<Product> products)
    {
        var dto = GetBaseEventDTO<SearchDTO>("SEARCH_EVENT");
        dto.Query = query;
        dto.Page = page.ToString();
        dto.ProductIds = products.SelectNotNull(p => p.GimaId).ToList();

        SendEvent(dto);   
    }

    public void ViewCart(decimal total, decimal subtotal, Guid cartId, List<ProductOffer> products)
    {
        var dto = GetBaseEventDTO<CartDTO>("CART_VIEW");
        // F2 formats with the current culture, so the decimal separator follows the device
        // settings.
        dto.Total = total.ToString("F2");
        dto.Subtotal = subtotal.ToString("F2");
        dto.CartId = cartId.ToString();
        // Price is the old price when it is set and nonzero, otherwise the current price. For
        // example, OldPrice 120, Price 100 and Qty 2 give Price "120.00", SalePrice "100.00" and
        // Subtotal "200.00".
        dto.CartItems = products.Select(p => new CartItemDTO
        {
            ProductId = p.GimaId ?? string.Empty,
            Price = (p.OldPrice == null || p.OldPrice == 0 ? p.Price : p.OldPrice.Value).ToString("F2"),
            SalePrice = p.Price.ToString("F2"),
            ProductName = p.Name,
            Quantity = p.Qty,
            Subtotal = (p.Price * p.Qty).ToString("F2")
            
        }).ToList();
        
        SendEvent(dto);
    }

    public void OrderSuccess(Guid cartId, OrderDetailsDto[] orderDetails)
    {
        foreach (var order in orderDetails)
        {
            // An order without deliveries produces no events at all, neither product views nor an
            // order event.
            if ((order.Deliveries?.Length ?? 0) < 1)
            {
                continue;
            }

            foreach (var delivery in order.Deliveries)
            {
                // Each ordered product is first sent as its own product view event, ahead of the
                // order event.
                foreach (var product in delivery.Products)
                {
                    ViewProduct(product.LanmerioCode, product.Name);
                }
            }
            
            var dto = GetBaseEventDTO<OrderSuccessDTO>("ORDER_SUCCESS");

            decimal total = 0;
            // Total is the first payment's sum, or 0 when there are no payments; the subtotal
            // repeats it.
            if ((order.Payments?.Length ?? 0) > 0)
            {
                total = order.Payments[0].Sum.Value;
            }

            dto.Total = total.ToString("F2");
            dto.Subtotal = total.ToString("F2");
            dto.OrderId = order.Order.Id.ToString();
            // In order details a product's Price is the line total, so the unit price is Price
            // divided by Qty. For example, 300 for 3 items gives "100.00" per unit and a Subtotal
            // of "300.00".
            dto.CartId = cartId.ToString();

            // The products of every delivery are listed, as the product views above cover them.
            dto.CartItems = order.Deliveries.SelectMany(d => d.Products).Select(p => new CartItemDTO
            {
                ProductId = p.LanmerioCode.ToString(),
                Price = (p.Price/p.Qty).ToString("F2"),
                SalePrice = (p.Price/p.Qty).ToString("F2"),
                ProductName = p.Name,
                Quantity = (double)p.Qty,
                Subtotal = p.Price.ToString("F2")
            }).ToList();

            SendEvent(dto);
        }
    }

    private void SendEvent(object body)
    {
        // A null AppConfig counts as disabled. The DTO has already been built at this point, so
        // the contexts are read even when tracking is off.
        if (_adminContext.AppConfig?.DigeneticaEnabled != true)
        {
            return;
        }

        // Serializing inside Task.Run keeps JSON work off the caller's thread, and
        // SafeFireAndForget lets the method return without awaiting the post.
        Task.Run(() => SendEventAsync(JsonConvert.SerializeObject(body))).SafeFireAndForget();
    }

    private async Task SendEventAsync(string serializedBody)
    {
        // Any failure of the post is swallowed, so tracking errors never reach the caller.
        try
        {
            // This content type replaces the default declared on IDigeneticaApi.
            await _api.TrackEvent(serializedBody, "application/json;charset=UTF-8");
        }
        catch (Exception)
        {
        }
    }

    private T GetBaseEventDTO<T>(string eventType) where T : BaseEventDTO, new()
    {
        var baseDTO = new T();
        baseDTO.EventType = eventType;
        baseDTO.SessionId = _userContext.SessionId;
        baseDTO.UserGUID = _userContext.UserGUID;
        baseDTO.UserId = _userContext.Profile?.ClientAccountId;
        // The active store's id is sent as the region.
        baseDTO.RegionId = _ecomContext.ActiveStore.Id.ToString();
        baseDTO.ApiKey = API_KEY;
        baseDTO.Channel = CHANNEL;

        return baseDTO;
    }
}
