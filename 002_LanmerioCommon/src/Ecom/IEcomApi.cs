/*
 * Refit client for catalog categories, brands and the cart. Every call carries the shared Basic
 * Authorization header. Catalog calls pass the store id as merchant_id. Cart calls pass the
 * nullable token80 in X-Token-CMD, except CartMerchantNoAuth, which is the only cart call without
 * it.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.DTO;
using Refit;

namespace Lanmerio.Common.Ecom
{
    [Headers("Authorization: Basic " + PreProd.BASIC_AUTH_TOKEN)]
    public interface IEcomApi
    {
        /// <summary>
        /// The flags are strings that the caller spells out, and a null flag is dropped from the
        /// query. For example, TopCategories(5) sends only merchant_id=5.
        /// </summary>
        [Get("/categories")]
        Task<List<CategoryDto>> TopCategories(
            [AliasAs("merchant_id")] int storeId,
            [AliasAs("promo_only")] string? promoOnly = default,
            [AliasAs("active_only")] string? activeOnly = default,
            [AliasAs("show_hidden")] string? showHidden = default,
            [AliasAs("cashback_only")] string? cashbackOnly = default,
            CancellationToken cancellationToken = default);
        
        /// <summary>
        /// This uses the same route as TopCategories, narrowed by node_code to a single category
        /// code.
        /// </summary>
        [Get("/categories")]
        Task<List<CategoryDto>> Categories(
            [AliasAs("merchant_id")] int storeId,
            [AliasAs("node_code")] string categoryCode,
            [AliasAs("show_hidden")] string? showHidden = default,
            [AliasAs("active_only")] string? activeOnly = default,
            CancellationToken cancellationToken = default);

        [Get("/categories/preview")]
        Task<CategoriesPreviewDto> CategoriesPreview(
            [AliasAs("merchant_id")] int storeId,
            [AliasAs("node_code")] string categoryCode,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The brand argument fills the {brand} path segment, while storeId goes into the query as
        /// merchant_id.
        /// </summary>
        [Get("/brands/{brand}")]
        Task<BrandResponseDto> Brand(
            [AliasAs("merchant_id")] int storeId,
            string brand,
            CancellationToken cancellationToken = default);

        [Get("/cart/data")]
        Task<CartDto> Cart(
            [Header("X-Token-CMD")] string? token80,
            CancellationToken cancellationToken = default);

        [Get("/cart/stamp-discount")]
        Task<StampDiscountDto> CartStampDiscount(
            [Header("X-Token-CMD")] string? token80,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Identical to Cart, except that the route fixes clear_cache=Y in the query string.
        /// </summary>
        [Get("/cart/data?clear_cache=Y")]
        Task<CartDto> CartNoCache(
            [Header("X-Token-CMD")] string? token80,
            CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Guest merchant change: the request carries only the body and no X-Token-CMD header.
        /// </summary>
        [Post("/cart/data-guest-change-merchant")]
        Task<CartResponse> CartMerchantNoAuth(
            [Body] CartItemNotAuthRequest cartItemNotAuthRequest,
            CancellationToken cancellationToken = default);

        [Post("/cart/item")]
        Task<CartItemChangedDto> AddOrDeleteCartItem(
            [Header("X-Token-CMD")] string? token80,
            CartItemRequest cartItemRequest,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The response is typed as dynamic, so its members are resolved only at runtime, and a
        /// wrong member name fails only when it runs.
        /// </summary>
        [Post("/cart/item-comment")]
        Task<dynamic> AddCommentToItem(
            [Header("X-Token-CMD")] string? token80,
            CartItemAddCommentRequest cartItemRequest,
            CancellationToken cancellationToken = default);

        [Delete("/cart/all")]
        Task<CartClearResponseDto> ClearCart(
            [Header("X-Token-CMD")] string? token80,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// This call shares CartClearResponseDto with ClearCart but hits /cart/adult instead of
        /// /cart/all.
        /// </summary>
        [Delete("/cart/adult")]
        Task<CartClearResponseDto> ClearAdultProductFromCart(
            [Header("X-Token-CMD")] string? token80,
            CancellationToken cancellationToken = default);
    }
}
