/*
 * Fetches product catalogue data from a remote products API and turns the responses into domain
 * models: listings by brand, category, promotion or cashback, single product details, products for
 * a list of ids, sort options, reviews and filters. Every request runs through the request
 * executor, which hands a cancellation token to the API call and returns a Result. On success the
 * DTO is converted by a mapper, and on failure the error is turned into a domain error. Some calls
 * first ask the token service for a saved token and send it when one exists, falling back to an
 * anonymous request otherwise. Sort types are the only data kept in the shared cache.
 */
using Lanmerio.Common.Cache;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Ecom.ProducModels.Filters;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Networking;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Reviews.DTO;
using Lanmerio.Common.Ecom.Reviews.Model;

namespace Lanmerio.Common.Ecom.Products;

public class ProductsRepository : IProductsRepository
{
    /// <summary>
    /// Key under which the sorted sort-type list is stored in the shared cache, so it must not
    /// collide with keys used elsewhere in that cache.
    /// </summary>
    private const string _sortTypeCache = "sort_type_cache";
    private readonly ICache _cache;
    private readonly IProductsApi _productApi;
    private readonly IRequestExecutor _requestExecutor;
    private readonly IEcomContext _ecomContext;
    private readonly ITokenService _tokenService;
    private Dictionary<string, List<GluingDto>> _mockGluings = new();

    /// <summary>
    /// Lifetime given to the cached sort types. Once it has passed, the next GetSortTypes call
    /// fetches them from the API again.
    /// </summary>
    private readonly TimeSpan _sortCacheLifeTime = TimeSpan.FromHours(4);

    public ProductsRepository(IProductsApi productApi, IRequestExecutor requestExecutor, ICache cache, ISearchAPI searchAPI, ITokenService tokenService, IEcomContext ecomContext)
    {
        _productApi = productApi;
        _requestExecutor = requestExecutor;
        _cache = cache;
        _ecomContext = ecomContext;
        _tokenService = tokenService;

        AddMockGluings();
    }

    public async Task<Result<ProducModels.ProductResult, DomainError>> GetAllProductsByBrandAsync(
        string brandCode,
        int storeId,
        int offset,
        string orderField,
        string orderDirection,
        List<string>? filters,
        bool? isAdult = null,
        int perPage = 25)
    {
        // The lambda receives the executor's cancellation token. A failed request comes back as a
        // failed Result, not as an exception, and Map then converts the error.
        var result = await _requestExecutor.Execute(t => _productApi.GetAllProductsByBrandAsync(brandCode, storeId, offset, orderField, orderDirection, filters, isAdult, perPage, t)).ConfigureAwait(false);

        return result.Map(dto => Mapper.Map(dto), err => err.ToBaseDomainError());
    }

    public async Task<Result<ProducModels.ProductResult, DomainError>> GetAllProductsByCategoryAsync(
        string categoryCode,
        int storeId,
        int offset,
        string orderField,
        string orderDirection,
        bool? isAdult = null,
        List<string>? filters = null,
        int perPage = 25)
    {
        var result = await _requestExecutor.Execute(t => _productApi.GetAllProductsByCategoryAsync(categoryCode, storeId, offset, orderField, orderDirection, isAdult, filters, perPage, t)).ConfigureAwait(false);

        return result.Map(dto => Mapper.Map(dto), err => err.ToBaseDomainError());
    }

    /// <summary>
    /// This overload sends a ProductRequestDto instead of a plain filter list. It also passes
    /// whether a receiving method has been chosen, which is the negation of
    /// ReceivingMethodNotSelected as it stands when the request is built.
    /// </summary>
    public async Task<Result<ProducModels.ProductResult, DomainError>> GetAllProductsByCategoryAsync(
            int storeId,
            int offset,
            string orderField,
            string orderDirection,
            ProductRequestDto? request = null,
            int perPage = 25)
    {
        // If no saved token can be obtained, the listing is still requested, with a null token.
        var tokenResult = await _tokenService.SavedToken80();

        if (tokenResult.IsSuccess)
        {
            var productResult = await _requestExecutor.Execute(t => _productApi.GetAllProductsByCategoryAsync(tokenResult.Value.Token, storeId, offset, !_ecomContext.ReceivingMethodNotSelected, orderField, orderDirection, request, perPage, t)).ConfigureAwait(false);

            return productResult.Map(dto => Mapper.Map(dto), err => err.ToBaseDomainError());
        }
        else
        {
            var productResult = await _requestExecutor.Execute(t => _productApi.GetAllProductsByCategoryAsync(null, storeId, offset, !_ecomContext.ReceivingMethodNotSelected, orderField, orderDirection, request, perPage, t)).ConfigureAwait(false);

            return productResult.Map(dto => Mapper.Map(dto), err => err.ToBaseDomainError());
        }
    }

    public async Task<Result<ProducModels.ProductResult, DomainError>> GetProductsPromoOnlyAsync(
        int storeId,
        int offset,
        string orderField,
        string orderDirection,
        List<string>? filters,
        bool? isAdult = null,
        int perPage = 25)
    {
        var result = await _requestExecutor.Execute(t =>
            _productApi.GetProductsPromoOnlyAsync(storeId, offset, orderField, orderDirection, filters, isAdult, 1, perPage, t)).ConfigureAwait(false);

        return result.Map(dto => Mapper.Map(dto), err => err.ToBaseDomainError());
    }

    public async Task<Result<ProducModels.ProductResult, DomainError>> GetProductsWithCashbackAsync(
        int storeId,
        int offset,
        string orderField,
        string orderDirection,
        List<string>? filters,
        bool? isAdult = null,
        int perPage = 25)
    {
        var result = await _requestExecutor.Execute(t =>
            _productApi.GetProductsCashbackOnlyAsync(storeId, 1, offset, orderField, orderDirection, filters, isAdult, 1, perPage, t)).ConfigureAwait(false);

        return result.Map(dto => Mapper.Map(dto), err => err.ToBaseDomainError());
    }

    /// <summary>
    /// Chooses between the token and no-token detail endpoints depending on whether a saved token
    /// is available. The optional gima id and the channel, "online" by default, are passed through
    /// unchanged.
    /// </summary>
    public async Task<Result<ProducModels.Product, DomainError>> GetProductDetailAsync(string productCode, int storeId, string gimaId = null, string channel = "online")
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        var result = tokenResult.IsSuccess
            ? await _requestExecutor.Execute(
                    cancellationToken =>
                        _productApi.GetProductDetailWithTokenAsync(
                            tokenResult.Value.Token,
                            productCode,
                            storeId,
                            gimaId,
                            channel,
                            cancellationToken))
                .ConfigureAwait(false)
            : await _requestExecutor.Execute(
                    cancellationToken =>
                        _productApi.GetProductDetailWithoutTokenAsync(
                            productCode,
                            storeId,
                            gimaId,
                            channel,
                            cancellationToken))
                .ConfigureAwait(false);

        return result.Map(dto => Mapper.Map(dto), err => err.ToBaseDomainError());
    }

    private void AddMockGluings()
    {
    }

    public async Task<Result<ProducModels.Product[], DomainError>> GetProductsByGimaIdAsync(string storeId, IEnumerable<string> gimaIds)
    {
        var result = await _requestExecutor.Execute(t =>
            _productApi.GetProductsByGimaIdAsync(storeId, gimaIds, t)).ConfigureAwait(false);

        // An empty or null array from the API becomes an ApiContractError failure rather than an
        // empty success. For example, a response of [] yields a failed Result even though the
        // request itself succeeded.
        return result
            .Ensure(p => p is { Length: > 0 }, new ApiContractError())
            .Map(dto => Mapper.Map(dto), err => err.ToBaseDomainError());
    }

    public async Task<Result<ProducModels.ProductSortTypes, DomainError>> GetSortTypes()
    {
        // A cache hit returns the stored object straight away, and no request is made.
        var fromCache = await _cache.TryGet<ProducModels.ProductSortTypes>(_sortTypeCache).ConfigureAwait(false);

        if (fromCache is not null)
        {
            return Result.Success<ProducModels.ProductSortTypes, DomainError>(fromCache);
        }

        // On a miss the pipeline runs in order. A null DTO fails with ApiContractError. A mapped
        // result that is null or has no items fails with NoDataError. The items are then sorted
        // ascending by SerialNumber, so serial numbers 3, 1, 2 come out as 1, 2, 3. Finally the
        // sorted object is saved under the cache key for four hours. Failures are never cached, so
        // a later call retries the API.
        return await( await _requestExecutor.Execute(_ =>  _productApi.GetSortTypes()).ConfigureAwait(false))
            .Ensure(p => p is not null, new ApiContractError())
            .Map(dto => Mapper.Map(dto), err => err.ToBaseDomainError())
            .Ensure(x => x is not null, new NoDataError())
            .Ensure(x  => x.Items.IsNotNullOrEmpty(), new NoDataError())
            .Tap(x => x.Items = x.Items?.OrderBy(item => item.SerialNumber).ToList())
            .Tap(async x => await _cache.Save(_sortTypeCache, x, _sortCacheLifeTime).ConfigureAwait(false))
            .ConfigureAwait(false);
    }

    public async Task<Result<List<Review>, DomainError>> GetProductReviewsAsync(string productCode, string gimaId = null)
    {
        // Only one page is requested, limited to 100 reviews, with no offset. Any reviews beyond
        // the first 100 that the server returns are not fetched here.
        var body = new ReviewsRequestBodyDto
        {
            Code = productCode,
            GimaId = gimaId,
            Pagination = new ReviewsPaginationDto { Limit = 100 }
        };

        var result = await _requestExecutor.Execute(t => _productApi.GetProductReviewsAsync(body, t)).ConfigureAwait(false);

        return result.Map(dto => ReviewMapper.Map(dto), err => err.ToBaseDomainError());
    }

    public async Task<Result<ProductFilterResult, DomainError>> GetFiltersAsync(
        string categoryCode,
        int storeId,
        FilterRequestDto? request = null,
        CancellationToken cancellationToken = default)
    {
        // Unlike the other methods, this one forwards the caller's cancellation token to the
        // executor, so the caller can cancel the filters request.
        var result = await _requestExecutor.Execute(t =>
            _productApi.GetFiltersAsync(categoryCode, storeId, request, t), cancellationToken);

        return result.Map(dto => Mapper.Map(dto), err => err.ToBaseDomainError());
    }
}
