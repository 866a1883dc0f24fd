/*
 * Declares the behaviour events sent to the recommendation service, from product and category
 * views to orders, search and recommendation blocks.
 */
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Analytics.RocketRetail;

/// <summary>
/// Behaviour events for the recommendation service; every call returns at once.
/// </summary>
public interface IRocketRetailAnalytics
{
    void ViewProduct(Product product);
    void AddToCart(ProductOffer offer);
    void Order(OrderDetailsDto[] orderDetails);
    void ViewCategory(long categoryId);
    void ViewCategoryByPath(string categoryPath);
    void Search(string query);
    /// <summary>
    /// The same blockId string appears in the tap, basket and block-viewed calls, which ties them
    /// to one recommendation block.
    /// </summary>
    void RecommendationTap(Product product, string blockId);
    void RecommendationAddedToBasket(Product product, string blockId);
    void RecommendationBlockViewed(string blockId);
}
