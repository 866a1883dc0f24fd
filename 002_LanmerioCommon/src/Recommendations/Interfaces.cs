/*
 * Domain-level recommendation contracts that take app models and ids instead of API request DTOs.
 * IProductPostService and ITrackingService accept a long soldadexId, a Product or ProductOffer, or
 * plain ids and strings, and return a Result with Unit on success. IRecommendationService.Get
 * takes an IAlgorithm and returns a Product array. IRecommendationsManager triggers refreshes and
 * keeps the current recommendations view model together with its screen view model.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Recommendations.API.Requests;
using Lanmerio.Common.Recommendations.Models;
using Lanmerio.Common.Recommendations.ViewModels;
using CSharpFunctionalExtensions;
using System.Reactive;
using Unit = System.Reactive.Unit;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.DTO;

namespace Lanmerio.Common.Recommendations;

/// <summary>
/// Two overloads take the same id with either a full Product or a ProductOffer.
/// </summary>
public interface IProductPostService
{
    Task<Result<Unit, DomainError>> ProductPost(
        long soldadexId,
        Product product,
        CancellationToken token = default);
    
    Task<Result<Unit, DomainError>> ProductPost(
        long soldadexId,
        ProductOffer product,
        CancellationToken token = default);
}

public interface ITrackingService
{
    Task<Result<Unit, DomainError>> ViewProduct(
        long soldadexId,
        CancellationToken token = default);

    Task<Result<Unit, DomainError>> AddToCart(
        long soldadexId,
        CancellationToken token = default);

    /// <summary>
    /// Order is the only tracking call that carries several products, a store id and a transaction
    /// id.
    /// </summary>
    Task<Result<Unit, DomainError>> Order(
        ProductShort[] products,
        int storeId,
        string transactionId,
        CancellationToken token = default);

    Task<Result<Unit, DomainError>> ViewCategory(
        long categoryId,
        CancellationToken token = default);

    Task<Result<Unit, DomainError>> ViewCategoryByPath(
        string categoryPath,
        CancellationToken token = default);

    Task<Result<Unit, DomainError>> Search(
        string query,
        CancellationToken token = default);

    Task<Result<Unit, DomainError>> RecommendationTap(
        long soldadexId,
        string blockId,
        CancellationToken token = default);

    Task<Result<Unit, DomainError>> RecommendationAddedToBasket(
        long soldadexId,
        string blockId,
        CancellationToken token = default);

    /// <summary>
    /// Unlike the other two recommendation events, this one takes no product id, only the block id.
    /// </summary>
    Task<Result<Unit, DomainError>> RecommendationBlockViewed(
        string blockId,
        CancellationToken token = default);
}

public interface IRecommendationService
{
    Task<Result<Product[], DomainError>> Get(
        IAlgorithm algorithm);
}

public enum RefreshMode
{
    ClearAdd,
    ReplaceExisting
}

public interface IRecommendationsManager
{
    void RefreshRecommendations();
    
    void SaveCurrentRecommendations(RecommendationsViewModel recommendationsViewModel, ScreenViewModel screenViewModel);
}
