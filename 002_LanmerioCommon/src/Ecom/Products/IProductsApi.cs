/*
 * Refit client for products, product details, sort fields, filters and reviews. Every call carries
 * the shared Basic Authorization header, and most calls pass the store as merchantId. List queries
 * page by offset, with perPage defaulting to 25. The filters list repeats its key once per item,
 * so ["a","b"] becomes filter[category][]=a&filter[category][]=b.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Reviews.DTO;
using Refit;

namespace Lanmerio.Common.Ecom.Products
{
    [Headers("Authorization: Basic " + PreProd.BASIC_AUTH_TOKEN)]
    public interface IProductsApi
    {
        /// <summary>
        /// In this GET overload, categoryCode goes as filter[category] and the filters list as
        /// filter[category][]. A null isAdult is dropped from the query.
        /// </summary>
        [Get("/catalog/products")]
        Task<ProductResultDto> GetAllProductsByCategoryAsync(
            [AliasAs("filter[category]")] string categoryCode,
            [AliasAs("merchantId")] int storeId,
            [AliasAs("offset")] int offset,
            [AliasAs("orderField")] string orderField,
            [AliasAs("orderDirection")] string orderDirection,
            [AliasAs("filter[is_adult]")] bool? isAdult,
            [Query(CollectionFormat.Multi), AliasAs("filter[category][]")] List<string> filters,
            [AliasAs("perPage")] int perPage = 25,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// This POST overload keeps the same name but moves the filters into the ProductRequestDto
        /// body, while merchantId, offset and the sort fields stay in the query.
        /// deliveryAddressSelected is a plain bool, so it is always sent, and the token header is
        /// nullable.
        /// </summary>
        [Post("/catalog/products")]
        Task<ProductResultDto> GetAllProductsByCategoryAsync(
            [Header("X-Token-CMD")] string? accessToken,
            [AliasAs("merchantId")] int storeId,
            [AliasAs("offset")] int offset,
            [AliasAs("deliveryAddressSelected")] bool deliveryAddressSelected,
            [AliasAs("orderField")] string? orderField,
            [AliasAs("orderDirection")] string? orderDirection,
            [Body] ProductRequestDto request,
            [AliasAs("perPage")] int perPage = 25,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Brand listing sends brandCode once under filter[brand][], beside the repeated
        /// filter[category][] list.
        /// </summary>
        [Get("/catalog/products")]
        Task<ProductResultDto> GetAllProductsByBrandAsync(
            [AliasAs("filter[brand][]")] string brandCode,
            [AliasAs("merchantId")] int storeId,
            [AliasAs("offset")] int offset,
            [AliasAs("orderField")] string orderField,
            [AliasAs("orderDirection")] string orderDirection,
            [Query(CollectionFormat.Multi), AliasAs("filter[category][]")] List<string> filters,
            [AliasAs("filter[is_adult]")] bool? isAdult,
            [AliasAs("perPage")] int perPage = 25,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Product detail without a token. The channel defaults to online, and a null gimaId is
        /// dropped from the query.
        /// </summary>
        [Get("/catalog/product-detail")]
        Task<ProductDto> GetProductDetailWithoutTokenAsync(
            [AliasAs("code")] string productCode,
            [AliasAs("merchantId")] int storeId,
            [AliasAs("gima_id")] string gimaId = null,
            [AliasAs("channel")] string channel = "online",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// This is the same request as the tokenless overload, with X-Token-CMD added first.
        /// </summary>
        [Get("/catalog/product-detail")]
        Task<ProductDto> GetProductDetailWithTokenAsync(
            [Header("X-Token-CMD")] string accessToken,
            [AliasAs("code")] string productCode,
            [AliasAs("merchantId")] int storeId,
            [AliasAs("gima_id")] string gimaId = null,
            [AliasAs("channel")] string channel = "online",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Here merchantId is a string rather than an int, and the gima ids are sent as the body
        /// collection.
        /// </summary>
        [Post("/catalog/get-products")]
        Task<ProductDto[]> GetProductsByGimaIdAsync(
            [AliasAs("merchantId")] string merchantId,
            [Body] IEnumerable<string> gimaIds,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// GetSortTypes takes no parameters and no CancellationToken, so a caller cannot cancel it
        /// through this call.
        /// </summary>
        [Post("/catalog/order-fields")]
        Task<ProductSortTypesDto> GetSortTypes();

        /// <summary>
        /// Here offset is nullable, so passing null sends no offset at all. filter[promo_only]
        /// defaults to 1.
        /// </summary>
        [Get("/catalog/products")]
        Task<ProductResultDto> GetProductsPromoOnlyAsync(
            [AliasAs("merchantId")] int storeId,
            [AliasAs("offset")] int? offset,
            [AliasAs("orderField")] string orderField,
            [AliasAs("orderDirection")] string orderDirection,
            [Query(CollectionFormat.Multi), AliasAs("filter[category][]")] List<string> filters,
            [AliasAs("filter[is_adult]")] bool? isAdult,
            [AliasAs("filter[promo_only]")] int promoOnly = 1,
            [AliasAs("perPage")] int perPage = 25,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// This call sends both page and offset, and filter[cashback_only] defaults to 1.
        /// </summary>
        [Get("/catalog/products")]
        Task<ProductResultDto> GetProductsCashbackOnlyAsync(
            [AliasAs("merchantId")] int storeId,
            [AliasAs("page")] int page,
            [AliasAs("offset")] int offset,
            [AliasAs("orderField")] string orderField,
            [AliasAs("orderDirection")] string orderDirection,
            [Query(CollectionFormat.Multi), AliasAs("filter[category][]")] List<string> filters,
            [AliasAs("filter[is_adult]")] bool? isAdult,
            [AliasAs("filter[cashback_only]")] int cashbackOnly = 1,
            [AliasAs("perPage")] int perPage = 25,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Review requests carry everything in the body, with no merchantId query parameter.
        /// </summary>
        [Post("/reviews/reviews")]
        Task<ReviewsResponseDto> GetProductReviewsAsync(
            [Body] ReviewsRequestBodyDto data,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// This is a POST where categoryCode and merchantId go in the query and FilterRequestDto is
        /// the body.
        /// </summary>
        [Post("/catalog/filter")]
        Task<ProductFilterResponseDto> GetFiltersAsync(
            [AliasAs("categoryCode")] string categoryCode,
            [AliasAs("merchantId")] int storeId,
            [Body] FilterRequestDto request,
            CancellationToken cancellationToken = default);
    }
}
