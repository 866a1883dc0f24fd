/*
 * Fetches catalogue data for one store: product pages by brand, category, promo and cashback, a
 * product's detail, products by gima ids, sort types, reviews and a category's filters. List calls
 * take an offset, a page size defaulting to 25, and the sort field and direction as plain strings.
 * Each call gives a Result holding the data or a DomainError.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels.Filters;
using Lanmerio.Common.Ecom.Reviews.Model;

namespace Lanmerio.Common.Ecom.Products;

public interface IProductsRepository
{
    /// <summary>
    /// isAdult is a nullable bool defaulting to null, where the manager's methods take a plain
    /// bool.
    /// </summary>
    Task<Result<ProducModels.ProductResult, DomainError>> GetAllProductsByBrandAsync(
        string brandCode,
        int storeId,
        int offset,
        string orderField,
        string orderDirection,
        List<string>? filters,
        bool? isAdult = null,
        int perPage = 25);

    Task<Result<ProducModels.ProductResult, DomainError>> GetAllProductsByCategoryAsync(
        string categoryCode,
        int storeId,
        int offset,
        string orderField,
        string orderDirection,
        bool? isAdult = null,
        List<string>? filters = null,
        int perPage = 25);

    /// <summary>
    /// This overload carries filters in a ProductRequestDto instead of a category code, adult flag
    /// and string list.
    /// </summary>
    Task<Result<ProducModels.ProductResult, DomainError>> GetAllProductsByCategoryAsync(
        int storeId,
        int offset,
        string orderField,
        string orderDirection,
        ProductRequestDto? request = null,
        int perPage = 25);

    Task<Result<ProducModels.ProductResult, DomainError>> GetProductsPromoOnlyAsync(
        int storeId,
        int offset,
        string orderField,
        string orderDirection,
        List<string>? filters,
        bool? isAdult = null,
        int perPage = 25);

    Task<Result<ProducModels.ProductResult, DomainError>> GetProductsWithCashbackAsync(
        int storeId,
        int offset,
        string orderField,
        string orderDirection,
        List<string>? filters,
        bool? isAdult = null,
        int perPage = 25);

    Task<Result<ProducModels.Product, DomainError>> GetProductDetailAsync(string productCode, int storeId, string gimaId = null, string channel = "online");

    /// <summary>
    /// The store id is a string here, while the other methods take an int.
    /// </summary>
    Task<Result<ProducModels.Product[], DomainError>> GetProductsByGimaIdAsync(string storeId, IEnumerable<string> gimaIds);

    Task<Result<ProducModels.ProductSortTypes, DomainError>> GetSortTypes();

    /// <summary>
    /// Reviews need no store id.
    /// </summary>
    Task<Result<List<Review>, DomainError>> GetProductReviewsAsync(string productCode, string gimaId = null);

    Task<Result<ProductFilterResult, DomainError>> GetFiltersAsync(
        string categoryCode,
        int storeId,
        FilterRequestDto? request = null,
        CancellationToken cancellationToken = default);
}
