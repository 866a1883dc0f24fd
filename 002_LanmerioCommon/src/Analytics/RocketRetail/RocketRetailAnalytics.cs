/*
 * Forwards app events to tracking and product-post services without waiting for them.
 * Product-based events first parse the product's GimaId as a long and quietly drop the event when
 * it does not parse. Category, search and recommendation-block events pass their values straight
 * through. Each call is started with SafeFireAndForget, so the methods return at once and a failed
 * call does not throw to the caller.
 */
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Recommendations;
using AsyncAwaitBestPractices;
namespace Lanmerio.Common.Analytics.RocketRetail;

public class RocketRetailAnalytics : IRocketRetailAnalytics
{
    private readonly ITrackingService _tracking;
    private readonly IProductPostService _productPost;

    public RocketRetailAnalytics(ITrackingService tracking, IProductPostService productPost)
    {
        _tracking = tracking;
        _productPost = productPost;
    }

    public void ViewProduct(Product product)
    {
        // For example, GimaId "12345" sends both calls with 12345; "abc", an empty string or null
        // sends neither.
        if(long.TryParse(product.GimaId, out var gimaId))
        {
            _tracking.ViewProduct(gimaId).SafeFireAndForget();
            // The post call gets both the parsed id and the whole product object.
            _productPost.ProductPost(gimaId, product).SafeFireAndForget();
        }
    }

    public void AddToCart(ProductOffer offer)
    {
        if(long.TryParse(offer.GimaId, out var gimaId))
        {
            _tracking.AddToCart(gimaId).SafeFireAndForget();
            // Same parse rule as ViewProduct, but the offer rather than a product is posted.
            _productPost.ProductPost(gimaId, offer).SafeFireAndForget();
        }
    }

    public void Order(OrderDetailsDto[] orderDetails)
    {
        // One tracking call per order detail, carrying its order number and its shop's merchant
        // id; an empty array sends nothing.
        foreach (var orderDetail in orderDetails)
        {
            var orderId = orderDetail.Order.Number;
            var shopId = orderDetail.Shop.MerchantId;
            // The products of all the order's deliveries are reported together.
            var products = orderDetail.Deliveries.SelectMany(d => d.Products).ToArray();

            _tracking.Order(products, shopId, orderId).SafeFireAndForget();
        }
    }

    public void ViewCategory(long categoryId)
    {
        _tracking.ViewCategory(categoryId).SafeFireAndForget();
    }

    public void ViewCategoryByPath(string categoryPath)
    {
        _tracking.ViewCategoryByPath(categoryPath).SafeFireAndForget();
    }

    public void Search(string query)
    {
        _tracking.Search(query).SafeFireAndForget();
    }

    public void RecommendationTap(Product product, string blockId)
    {
        // If the id does not parse, the tap is dropped while the block id is ignored.
        if (long.TryParse(product.GimaId, out var gimaId))
        {
            _tracking.RecommendationTap(gimaId, blockId).SafeFireAndForget();
        }
    }

    public void RecommendationAddedToBasket(Product product, string blockId)
    {
        if (long.TryParse(product.GimaId, out var gimaId))
        {
            _tracking.RecommendationAddedToBasket(gimaId, blockId).SafeFireAndForget();
        }
    }

    public void RecommendationBlockViewed(string blockId)
    {
        _tracking.RecommendationBlockViewed(blockId).SafeFireAndForget();
    }
}
