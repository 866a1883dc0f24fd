/*
 * Loads product lists, one product's detail and a category's filters for the app. Each call gives
 * a Result holding the data or a DomainError. No method takes a store id, unlike the matching
 * IProductsRepository methods.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.Filters;

namespace Lanmerio.Common.Ecom.Products;

public interface IProductsManager
{
    /// <summary>
    /// The two category overloads differ only in the filters type; a call that omits filters or
    /// passes a bare null matches both, and the compiler rejects it as ambiguous.
    /// </summary>
    Task<Result<ProductResult, DomainError>> GetProductsByCategoryAsync(string categoryCode, int offset,
        ProductSortType? orderType, bool isAdult = true, List<string> filters = null, int perPage = 25);

    Task<Result<ProductResult, DomainError>> GetProductsByCategoryAsync(string categoryCode, int offset, ProductSortType? orderType, bool isAdult = true, IReadOnlyDictionary<string, object> filters = null, int perPage = 25);

    /// <summary>
    /// Brand, super price and cashback lists take filters as a required list before isAdult; the
    /// cashback list also needs isAdult.
    /// </summary>
    Task<Result<ProductResult, DomainError>> GetProductsByBrandAsync(string brandCode, int offset, ProductSortType? orderType, List<string> filters, bool isAdult = true, int perPage = 25);

    Task<Result<ProductResult, DomainError>> GetProductsByCategoryAndBrandAsync(string categoryCode, string brandCode, int offset, ProductSortType? orderType, bool isAdult = true, IReadOnlyDictionary<string, object> filters = null, int perPage = 25);

    Task<Result<ProductResult, DomainError>> GetProductsSuperPricesAsync(int offset, ProductSortType? orderType, List<string> filters, bool isAdult = true, int perPage = 25);

    Task<Result<ProductResult, DomainError>> GetProductsByCashbackAvailableAsync(int offset, ProductSortType? orderType, List<string> filters, bool isAdult, int perPage = 25);

    Task<Result<Product, DomainError>> GetProductDetailAsync(string productCode);

    Task<Result<ProductFilterResult, DomainError>> GetFiltersAsync(
        string categoryCode,
        FilterRequestDto request = null,
        CancellationToken cancellationToken = default);
}
