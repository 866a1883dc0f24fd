/*
 * Product catalog queries that forward to the products repository, each scoped to the active store
 * read from the ecom context at call time. Listing methods take sort field and direction from the
 * optional ProductSortType. They turn a repository failure into a failed Result with the same
 * error and replace a null Items list with an empty one before returning success. The two category
 * overloads differ in how filters travel: a list of strings passed straight through, or a
 * dictionary merged into a ProductRequestDto. Detail and filter lookups return the repository task
 * unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.Filters;
using Lanmerio.Common.Extensions;
using System.Threading;

namespace Lanmerio.Common.Ecom.Products;

public class ProductsManager : IProductsManager
{
    private readonly IProductsRepository _productsRepository;
    private readonly IEcomContext _ecomContext;

    public ProductsManager(IProductsRepository productsRepository, IEcomContext ecomContext)
    {
        _productsRepository = productsRepository;
        _ecomContext = ecomContext;
    }

    public async Task<Result<ProductResult, DomainError>> GetProductsByCategoryAsync(string categoryCode, int offset,
        ProductSortType? orderType, bool isAdult = true, List<string> filters = null, int perPage = 25)
    {
        // Arguments are positional and ordered as the repository expects. Here isAdult comes
        // before filters, while the brand call below takes filters before isAdult, so keep each
        // order when editing.
        var productsResult = await _productsRepository.GetAllProductsByCategoryAsync(categoryCode, _ecomContext.ActiveStore.Id, offset, orderType?.Field, orderType?.Direction, isAdult.ToNullIfTrue(), filters, perPage);

        if (productsResult.IsFailure)
            return Result.Failure<ProductResult, DomainError>(productsResult.Error);

        // A response without Items is returned as Success with an empty list, so callers show an
        // empty page.
        if (productsResult.Value.Items is null)
            productsResult.Value.Items = new List<Product>();

        return Result.Success<ProductResult, DomainError>(productsResult.Value);
    }

    public async Task<Result<ProductResult, DomainError>> GetProductsByCategoryAsync(string categoryCode, int offset, ProductSortType? orderType, bool isAdult = true, IReadOnlyDictionary<string, object> filters = null, int perPage = 25)
    {
        // Caller filters are copied first, so the is_adult and category keys written after them
        // win. A caller entry "category"="x" with categoryCode "milk" is sent as "milk".
        var combinedFilters = new Dictionary<string, object>();
        if (filters is not null)
            combinedFilters.AddCollection(filters);

        // is_adult is only written when isAdult is false. When isAdult is true, any is_adult key
        // from the caller's filters is left as it is.
        if (!isAdult)
        {
            combinedFilters["is_adult"] = false;
        }

        combinedFilters["category"] = categoryCode;

        // Uses the repository overload that takes a request body instead of a category code
        // argument.
        var productsResult = await _productsRepository.GetAllProductsByCategoryAsync(_ecomContext.ActiveStore.Id, offset, orderType?.Field, orderType?.Direction, new ProductRequestDto(combinedFilters), perPage);

        if (productsResult.IsFailure)
            return Result.Failure<ProductResult, DomainError>(productsResult.Error);

        if (productsResult.Value.Items is null)
            productsResult.Value.Items = new List<Product>();

        return Result.Success<ProductResult, DomainError>(productsResult.Value);
    }

    public async Task<Result<ProductResult, DomainError>> GetProductsByBrandAsync(string brandCode, int offset, ProductSortType? orderType, List<string> filters, bool isAdult = true, int perPage = 25)
    {
        // An empty filter list is sent as null rather than as an empty list.
        var productsResult = await _productsRepository.GetAllProductsByBrandAsync(brandCode, _ecomContext.ActiveStore.Id, offset, orderType?.Field, orderType?.Direction,
            filters.Count > 0 ? filters : null, isAdult.ToNullIfTrue(), perPage);

        if (productsResult.IsFailure)
            return Result.Failure<ProductResult, DomainError>(productsResult.Error);

        if (productsResult.Value.Items is null)
            productsResult.Value.Items = new List<Product>();

        return Result.Success<ProductResult, DomainError>(productsResult.Value);
    }

    public async Task<Result<ProductResult, DomainError>> GetProductsByCategoryAndBrandAsync(string categoryCode, string brandCode, int offset, ProductSortType? orderType, bool isAdult = true, IReadOnlyDictionary<string, object> filters = null, int perPage = 25)
    {
        var combinedFilters = new Dictionary<string, object>();
        if (filters is not null)
            combinedFilters.AddCollection(filters);

        if (!isAdult)
        {
            combinedFilters["is_adult"] = false;
        }

        combinedFilters["category"] = categoryCode;
        // Both keys go into one request sent through the category overload, and caller keys of the
        // same names are replaced.
        combinedFilters["brand"] = brandCode;

        var productsResult = await _productsRepository.GetAllProductsByCategoryAsync(_ecomContext.ActiveStore.Id, offset, orderType?.Field, orderType?.Direction, new ProductRequestDto(combinedFilters), perPage);

        if (productsResult.IsFailure)
            return Result.Failure<ProductResult, DomainError>(productsResult.Error);

        if (productsResult.Value.Items is null)
            productsResult.Value.Items = new List<Product>();

        return Result.Success<ProductResult, DomainError>(productsResult.Value);
    }

    /// <summary>
    /// Promo-only listing, which sends an empty filter list as null just like the brand query.
    /// </summary>
    public async Task<Result<ProductResult, DomainError>> GetProductsSuperPricesAsync(int offset, ProductSortType? orderType, List<string> filters, bool isAdult = true, int perPage = 25)
    {
        var productResult = await _productsRepository.GetProductsPromoOnlyAsync(
            _ecomContext.ActiveStore.Id,
            offset,
            orderType?.Field,
            orderType?.Direction,
            filters.Count > 0 ? filters : null,
            isAdult.ToNullIfTrue(),
            perPage);

        if (productResult.IsFailure)
            return Result.Failure<ProductResult, DomainError>(productResult.Error);

        if (productResult.Value.Items is null)
            productResult.Value.Items = new List<Product>();

        return Result.Success<ProductResult, DomainError>(productResult.Value);
    }

    /// <summary>
    /// Unlike the brand and promo queries, filters are passed unchanged, including an empty list,
    /// and isAdult has no default.
    /// </summary>
    public async Task<Result<ProductResult, DomainError>> GetProductsByCashbackAvailableAsync(int offset, ProductSortType? orderType, List<string> filters, bool isAdult, int perPage = 25)
    {
        var productResult = await _productsRepository.GetProductsWithCashbackAsync(
            _ecomContext.ActiveStore.Id,
            offset,
            orderType?.Field,
            orderType?.Direction,
            filters,
            isAdult.ToNullIfTrue(),
            perPage);

        if (productResult.IsFailure)
            return Result.Failure<ProductResult, DomainError>(productResult.Error);

        if (productResult.Value.Items is null)
            productResult.Value.Items = new List<Product>();

        return Result.Success<ProductResult, DomainError>(productResult.Value);
    }

    /// <summary>
    /// Returns the repository task directly, so there is no Items normalization or error mapping
    /// here. The two extra arguments are fixed for every call.
    /// </summary>
    public Task<Result<Product, DomainError>> GetProductDetailAsync(string productCode)
    {
        return _productsRepository.GetProductDetailAsync(productCode, _ecomContext.ActiveStore.Id, null, "online");
    }

    /// <summary>
    /// The cancellation token is only forwarded, and the other queries in this class take none.
    /// </summary>
    public Task<Result<ProductFilterResult, DomainError>> GetFiltersAsync(
        string categoryCode,
        FilterRequestDto request = null,
        CancellationToken cancellationToken = default)
    {
        var store = _ecomContext.ActiveStore;
        return _productsRepository.GetFiltersAsync(categoryCode, store.Id, request, cancellationToken);
    }
}
