/*
 * Refit client for regions, shops and the current shop. Every call carries the shared Basic
 * Authorization header, and calls tied to a user add the X-Token-CMD token. Coordinates go as the
 * lat and lon query parameters, and nullable coordinates left null are dropped from the query.
 */
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Ecom.Address.DTO;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.DTO;
using Refit;

namespace Lanmerio.Common.Ecom.Address;

[Headers("Authorization: Basic " + PreProd.BASIC_AUTH_TOKEN)]
public interface IStoreApi
{
    [Get("/regions")]
    Task<RegionsResponse> Regions(
        [Header("user-agent-new")] string userAgent,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Shops and ShopsGeo build the same request. With both coordinates null, the request is a bare
    /// /shops.
    /// </summary>
    [Get("/shops")]
    Task<ShopsResponse> Shops(
        [AliasAs("lat")] double? lat = null,
        [AliasAs("lon")] double? lon = null,
        CancellationToken cancellationToken = default);
    
    [Get("/shops")]
    Task<ShopsResponse> ShopsGeo(
        [AliasAs("lat")] double? lat = null,
        [AliasAs("lon")] double? lon = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The overload chosen decides the route. Shops(10f, 20f) binds here and calls
    /// /shops/for-address, while double arguments or no arguments bind the nullable overload and
    /// call /shops.
    /// </summary>
    [Get("/shops/for-address")]
    Task<ShopsResponse> Shops(
        [AliasAs("lat")] float lat,
        [AliasAs("lon")] float lon,
        CancellationToken cancellationToken = default);

    [Get("/shops/current")]
    Task<CurrentShopResponse> CurrentOrDefault(
        [Header("X-Token-CMD")] string token80,
        CancellationToken cancellationToken = default);

    [Put("/shops/current")]
    Task<SetShopResponse> SetCurrentShop(
        [Header("X-Token-CMD")] string token80,
        [Body] SetShopRequest request,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// This is a POST with no body, so the coordinates travel only in the query.
    /// </summary>
    [Post("/customers/receive-methods")]
    Task<ReceiveMethodsResponseDTO> GetReceiveMethods(
        [Header("X-Token-CMD")] string token80,
        [Query("lat")] double? lat,
        [Query("lon")] double? lon,
        CancellationToken cancellationToken = default);
}
