/*
 * Builds the product payload for the recommendation backend from either a catalogue Product or a
 * cart ProductOffer. It sends that payload through IProductPostApiService, with the numeric id
 * turned into its decimal string. Both overloads replace a missing name and category with empty
 * strings, so the backend gets no nulls for those two fields.
 */
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.Requests;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Recommendations;

/// <summary>
/// Tells the recommendation backend the name, price, availability and category of a product the
/// user viewed or put in the cart.
/// </summary>
internal class ProductPostService : IProductPostService
{
    private readonly IProductPostApiService _apiService;

    public ProductPostService(IProductPostApiService apiService)
    {
        _apiService = apiService;
    }

    public Task<Result<Unit, DomainError>> ProductPost(long soldadexId, Product product, CancellationToken token)
    {
        // Availability means a stock quantity above zero, so a product with no stock is sent as
        // unavailable. A product with no price is sent at price 0.
        var request = new ProductPostRequest
        {
            Name = product.Title ?? string.Empty,
            Price = product.Price?.Value ?? 0d,
            IsAvailable = (product.Stock?.Qty ?? 0) > 0,
            CategoryPath = ProductExtensions.GetPlainCategory(product) ?? string.Empty
        };
        return _apiService.ProductPost(request, soldadexId.ToString(), token);
    }

    public Task<Result<Unit, DomainError>> ProductPost(long soldadexId, ProductOffer product, CancellationToken token)
    {
        // The offer's RealStock decides availability, so an offer with RealStock of 0 or below is
        // posted as unavailable.
        var request = new ProductPostRequest
        {
            Name = product.Name ?? string.Empty,
            Price = product.Price,
            IsAvailable = product.RealStock > 0,
            CategoryPath = ProductExtensions.GetPlainCategory(product) ?? string.Empty
        };
        return _apiService.ProductPost(request, soldadexId.ToString(), token);
    }
}
