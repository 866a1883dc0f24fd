/*
 * Turns user actions into tracking requests and hands them to the tracking API service. These
 * actions are product and category views, searches, cart additions, orders, and taps, basket
 * additions and views of recommendation blocks. Every request carries the device Udid as session
 * id and a UTC timestamp taken when it is built. Product and recommendation events read the stock
 * id from the e-commerce context's active store at call time, while Order uses the store id passed
 * in. Results from the API service are returned unchanged.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.Requests;
using CSharpFunctionalExtensions;
using System.Reactive;
using Lanmerio.Common.Ecom.DTO;

namespace Lanmerio.Common.Recommendations;

internal class TrackingService : ITrackingService
{
    private readonly ITrackingApiService _apiService;
    private readonly IDeviceService _deviceService;
    private readonly IEcomContext _ecomContext;

    public TrackingService(ITrackingApiService apiService,
        IDeviceService deviceService,
        IEcomContext ecomContext)
    {
        _apiService = apiService;
        _deviceService = deviceService;
        _ecomContext = ecomContext;
    }

    public Task<Result<Unit, DomainError>> ViewProduct(long gimaId,
        CancellationToken token)
    {
        var request = BuildProductTracking(gimaId);
        return _apiService.ViewProduct(request, token);
    }

    public Task<Result<Unit, DomainError>> AddToCart(long gimaId,
        CancellationToken token)
    {
        var request = BuildProductTracking(gimaId);
        return _apiService.AddToCart(request, token);
    }

    public Task<Result<Unit, DomainError>> Order(ProductShort[] products, int storeId, string transactionId, CancellationToken token)
    {
        // Capacity matches the product count, since exactly one batch item is added per product;
        // an empty array still produces an empty batch that is uploaded.
        var requests = new List<BatchItemRequest>(products.Length);
        
        // One timestamp is taken for the whole order, so all its lines carry the same time.
        var timeNow = DateTime.UtcNow;
        
        string udid = _deviceService.Udid;
        
        // Converted once to the string form that the other requests build from ActiveStore.Id.
        string stockId = storeId.ToString();
        
        foreach (ProductShort product in products)
        {
            var orderTracking = new OrderTrackingRequest
            {
                ProductId = product.LanmerioCode,
                StockId = stockId,
                Price = product.Price / product.Qty,
                Quantity = product.Qty,
                Transaction = transactionId,
                SessionId = udid,
                Timestamp = timeNow
            };
            // "order" names the event type of each batch item.
            requests.Add(new BatchItemRequest("order", orderTracking));
        }
        
        return _apiService.BatchUpload(requests, token); 
    }

    public Task<Result<Unit, DomainError>> ViewCategory(long categoryId,
        CancellationToken token)
    {
        var request = new CategoryViewTrackingRequest
        {
            CategoryId = categoryId,
            Timestamp = DateTime.UtcNow,
            SessionId = _deviceService.Udid,
        };
        return _apiService.ViewCategory(request, token);
    }

    public Task<Result<Unit, DomainError>> ViewCategoryByPath(string categoryPath,
        CancellationToken token)
    {
        var request = new CategoryViewByPathTrackingRequest
        {
            CategoryPath = categoryPath,
            Timestamp = DateTime.UtcNow,
            SessionId = _deviceService.Udid
        };
        return _apiService.ViewCategoryByPath(request, token);
    }

    public Task<Result<Unit, DomainError>> Search(string query,
        CancellationToken token)
    {
        var request = new SearchTrackingRequest
        {
            SearchPhrase = query,
            Timestamp = DateTime.UtcNow,
            SessionId = _deviceService.Udid
        };
        return _apiService.Search(request, token);
    }

    public Task<Result<Unit, DomainError>> RecommendationTap(long gimaId, string blockId,
        CancellationToken token = default)
    {
        var request = BuildRecom(gimaId, blockId);
        return _apiService.RecommendationTap(request, token);
    }

    public Task<Result<Unit, DomainError>> RecommendationAddedToBasket(long gimaId, string blockId,
        CancellationToken token = default)
    {
        var request = BuildRecom(gimaId, blockId);
        return _apiService.RecommendationAddedToBasket(request, token);
    }

    /// <summary>
    /// A block view carries no product or stock, only the block id, session and time.
    /// </summary>
    public Task<Result<Unit, DomainError>> RecommendationBlockViewed(string blockId,
        CancellationToken token = default)
    {
        var request = new RecomBlockViewedRequest
        {
            BlockId = blockId,
            SessionId = _deviceService.Udid,
            Timestamp = DateTime.UtcNow
        };
        return _apiService.RecommendationBlockViewed(request, token);
    }

    /// <summary>
    /// Shared by ViewProduct and AddToCart; ActiveStore is read on each call, so after a store
    /// change later events report the new stock id.
    /// </summary>
    private ProductTrackingRequest BuildProductTracking(long gimaId)
    {
        return new ProductTrackingRequest
        {
            ProductId = gimaId,
            StockId = _ecomContext.ActiveStore.Id.ToString(),
            SessionId = _deviceService.Udid,
            Timestamp = DateTime.UtcNow
        };
    }

    /// <summary>
    /// Same as BuildProductTracking plus the block id, shared by RecommendationTap and
    /// RecommendationAddedToBasket.
    /// </summary>
    private RecomItemInteractionRequest BuildRecom(long gimaId, string blockId)
    {
        return new RecomItemInteractionRequest
        {
            ProductId = gimaId,
            StockId = _ecomContext.ActiveStore.Id.ToString(),
            BlockId = blockId,
            SessionId = _deviceService.Udid,
            Timestamp = DateTime.UtcNow
        };
    }
}
