/*
 * Refit endpoint interfaces for a recommendation service, each paired with a service interface
 * offering the same calls. The raw interfaces return HttpResponseMessage, so checking the status
 * is left to whoever calls them. The service interfaces return a Result with a DomainError
 * instead, carrying System.Reactive Unit when a call has no payload and RecommendationResponse for
 * recommendation queries. Three areas are covered: posting product data, sending tracking events,
 * and reading recommendation lists keyed by session and stock ids.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Recommendations.API.DTO;
using Lanmerio.Common.Recommendations.API.Requests;
using CSharpFunctionalExtensions;
using Refit;
using System.Net.Http;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Recommendations.API;

/// <summary>
/// Raw Refit endpoint; apiKey and soldadexId go into the URL path, so both must be non-empty.
/// </summary>
public interface IProductPostApi
{
    /// <summary>
    /// soldadexId is a string here, while the service layer takes a long and formats it.
    /// </summary>
    [Post("/{apiKey}/products/{soldadexId}")]
    Task<HttpResponseMessage> ProductPost(
        [Body] ProductPostRequest request, 
        string apiKey, 
        string soldadexId,
        CancellationToken token = default);
}

/// <summary>
/// Service form of IProductPostApi. It has no apiKey parameter, so an implementation supplies the
/// key itself, and it reports the outcome as a Result rather than a raw response.
/// </summary>
public interface IProductPostApiService
{
    /// <summary>
    /// The id stays a string here, as in the raw call; the long form lives on IProductPostService.
    /// </summary>
    Task<Result<Unit, DomainError>> ProductPost(
        ProductPostRequest request, 
        string soldadexId, 
        CancellationToken token);   
}

/// <summary>
/// Tracking event endpoints, each a POST relative to the client's base address with the request DTO
/// sent as the body.
/// </summary>
public interface ITrackingApi
{
    [Post("/view")]
    Task<HttpResponseMessage> ViewProduct(
        [Body] ProductTrackingRequest request, 
        CancellationToken token = default);

    [Post("/addToBasket")]
    Task<HttpResponseMessage> AddToCart([Body] ProductTrackingRequest request,
        CancellationToken token = default);

    /// <summary>
    /// Order has its own OrderTrackingRequest rather than the product request used by view and
    /// add-to-cart.
    /// </summary>
    [Post("/order")]
    Task<HttpResponseMessage> Order([Body] OrderTrackingRequest request,
        CancellationToken token = default);

    [Post("/categoryView")]
    Task<HttpResponseMessage> ViewCategory(
        [Body] CategoryViewTrackingRequest request,
        CancellationToken token = default);
    
    [Post("/categoryViewByCategoryPath")]
    Task<HttpResponseMessage> ViewCategoryByPath(
        [Body] CategoryViewByPathTrackingRequest request,
        CancellationToken token = default);
    
    [Post("/search")]
    Task<HttpResponseMessage> Search(
        [Body] SearchTrackingRequest request,
        CancellationToken token = default);
    
    /// <summary>
    /// Sends a whole list of BatchItemRequest items in one request to /visitorEvents, where the
    /// other methods send one event each.
    /// </summary>
    [Post("/visitorEvents")]
    Task<HttpResponseMessage> BatchUpload( [Body] System.Collections.Generic.IList<BatchItemRequest> body,CancellationToken token = default);
    
    /// <summary>
    /// RecommendationTap and RecommendationAddedToBasket share RecomItemInteractionRequest and
    /// differ only in endpoint.
    /// </summary>
    [Post("/recomTap")]
    Task<HttpResponseMessage> RecommendationTap( [Body] RecomItemInteractionRequest body,CancellationToken token = default);
    
    [Post("/recomAddToBasket")]
    Task<HttpResponseMessage> RecommendationAddedToBasket( [Body] RecomItemInteractionRequest body,CancellationToken token = default);
    
    [Post("/recomBlockViewed")]
    Task<HttpResponseMessage> RecommendationBlockViewed( [Body] RecomBlockViewedRequest body,CancellationToken token = default);
}

/// <summary>
/// Result-returning counterpart of ITrackingApi, with one method per endpoint and the same request
/// types; success carries Unit. The last three methods give the token a default, while the others
/// require it.
/// </summary>
public interface ITrackingApiService
{
    Task<Result<Unit, DomainError>> ViewProduct(
        ProductTrackingRequest request,
        CancellationToken token);

    Task<Result<Unit, DomainError>> AddToCart(
        ProductTrackingRequest request,
        CancellationToken token);

    Task<Result<Unit, DomainError>> Order(
        OrderTrackingRequest request,
        CancellationToken token);

    Task<Result<Unit, DomainError>> ViewCategory(
        CategoryViewTrackingRequest request,
        CancellationToken token);

    Task<Result<Unit, DomainError>> ViewCategoryByPath(
        CategoryViewByPathTrackingRequest request,
        CancellationToken token);

    Task<Result<Unit, DomainError>> Search(
        SearchTrackingRequest request,
        CancellationToken token);
    
    Task<Result<Unit, DomainError>> BatchUpload(
        System.Collections.Generic.IList<BatchItemRequest> request,
        CancellationToken token);
    
    Task<Result<Unit, DomainError>> RecommendationTap(
        RecomItemInteractionRequest request,
        CancellationToken token = default);

    Task<Result<Unit, DomainError>> RecommendationAddedToBasket(
        RecomItemInteractionRequest request,
        CancellationToken token = default);

    Task<Result<Unit, DomainError>> RecommendationBlockViewed(
        RecomBlockViewedRequest request,
        CancellationToken token = default);
}

/// <summary>
/// GET endpoints returning recommendation lists. Every call sends sessionId and stockId as the
/// query parameters sessionExternalId and stockId, and some also pass product ids, category ids,
/// category paths or a search phrase.
/// </summary>
public interface IRecommendationApi
{
    /// <summary>
    /// Personal composite list; the service interface exposes this call as Personal.
    /// </summary>
    [Get("/partnerRecommendations/personalComposite/")]
    Task<HttpResponseMessage> PersonalRecommendations(
        [AliasAs("sessionExternalId")] string sessionId,
        [AliasAs("stockId")] string stockId,
        CancellationToken token = default);

    [Get("/partnerRecommendations/personalViewed")]
    Task<HttpResponseMessage> PersonalViewed(
        [AliasAs("sessionExternalId")] string sessionId,
        [AliasAs("stockId")] string stockId,
        CancellationToken token = default);

    [Get("/partnerRecommendations/personalOrdered")]
    Task<HttpResponseMessage> PersonalOrdered(
        [AliasAs("sessionExternalId")] string sessionId,
        [AliasAs("stockId")] string stockId,
        CancellationToken token = default);

    /// <summary>
    /// Related and Alternatives take the same parameters and differ only in path.
    /// </summary>
    [Get("/productRecommendations/related/")]
    Task<HttpResponseMessage> Related(
        [AliasAs("sessionExternalId")] string sessionId,
        [AliasAs("stockId")] string stockId,
        [Query(",")] string[] productIds,
        CancellationToken token = default);

    [Get("/productRecommendations/alternatives/")]
    Task<HttpResponseMessage> Alternatives(
        [AliasAs("sessionExternalId")] string sessionId,
        [AliasAs("stockId")] string stockId,
        [Query(",")] string[] productIds,
        CancellationToken token = default);

    [Get("/partnerRecommendations/popular/")]
    Task<HttpResponseMessage> Popular(
        [AliasAs("sessionExternalId")] string sessionId,
        [AliasAs("stockId")] string stockId,
        CancellationToken token = default);

    [Get("/categoryRecommendations/popular/")]
    Task<HttpResponseMessage> PopularInCategory(
        [AliasAs("sessionExternalId")] string sessionId,
        [AliasAs("stockId")] string stockId,
        [Query(",")] string[] categoryIds,
        CancellationToken token = default);

    [Get("/categoryRecommendations/popularByCategoryPath/")]
    Task<HttpResponseMessage> PopularInCategoryByPath(
        [AliasAs("sessionExternalId")] string sessionId,
        [AliasAs("stockId")] string stockId,
        [Query("&")] string[] categoryPaths,
        CancellationToken token = default);


    /// <summary>
    /// Search passes a single phrase, not an array, alongside the session and stock ids.
    /// </summary>
    [Get("/searchRecommendations/search/")]
    Task<HttpResponseMessage> Search(
        [AliasAs("sessionExternalId")] string sessionId,
        [AliasAs("stockId")] string stockId,
        [Query(",")] string searchPhrase,
        CancellationToken token = default);
}

/// <summary>
/// Result-returning counterpart of IRecommendationApi, with one method per endpoint and the same
/// parameters; success yields a RecommendationResponse. IAlgorithm.MapRequest takes this interface
/// as its argument.
/// </summary>
public interface IRecommendationApiService
{
    /// <summary>
    /// No raw method is named Personal; the raw personal composite call is PersonalRecommendations.
    /// </summary>
    Task<Result<RecommendationResponse, DomainError>> Personal(
        string sessionId,
        string stockId,
        CancellationToken token = default);

    Task<Result<RecommendationResponse, DomainError>> Related(
        string sessionId,
        string stockId,
        string[] productIds,
        CancellationToken token = default);

    Task<Result<RecommendationResponse, DomainError>> Alternatives(
        string sessionId,
        string stockId,
        string[] productIds,
        CancellationToken token = default);

    Task<Result<RecommendationResponse, DomainError>> Popular(
        string sessionId,
        string stockId,
        CancellationToken token = default);

    Task<Result<RecommendationResponse, DomainError>> Search(
        string sessionId,
        string stockId,
        string searchPhrase,
        CancellationToken token = default);

    /// <summary>
    /// Takes category ids, while PopularInCategoryByPath below takes category path strings instead.
    /// </summary>
    Task<Result<RecommendationResponse, DomainError>> PopularInCategory(
        string sessionId,
        string stockId,
        string[] categoryIds,
        CancellationToken token = default);

    Task<Result<RecommendationResponse, DomainError>> PopularInCategoryByPath(
        string sessionId,
        string stockId,
        string[] categoryPaths,
        CancellationToken token = default);

    /// <summary>
    /// PersonalViewed and PersonalOrdered take only the session and stock ids, like Personal and
    /// Popular.
    /// </summary>
    Task<Result<RecommendationResponse, DomainError>> PersonalViewed(
        string sessionId,
        string stockId,
        CancellationToken token = default);

    Task<Result<RecommendationResponse, DomainError>> PersonalOrdered(
        string sessionId,
        string stockId,
        CancellationToken token = default);
}
