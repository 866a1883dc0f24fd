/*
 * Refit client for the address backend, with one POST for text suggestions and one GET for reverse
 * geocoding, both returning SuggestResponse.
 */
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Addresses.DTO;
using Lanmerio.Common.Ecom;
using Refit;

namespace Lanmerio.Common.Addresses;

/// <summary>
/// Address suggestions for typed text, and reverse geocoding of a point.
/// </summary>
[Headers("Authorization: Basic " + PreProd.BASIC_AUTH_TOKEN)]
public interface IAddressSuggestionsApi
{
    /// <summary>
    /// The SuggestRequest is sent as the request body.
    /// </summary>
    [Post("/address/suggest")]
    Task<SuggestResponse> Suggest(
        [Body] SuggestRequest request,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The arguments are sent as the query values lat, lon, count and radius_meters.
    /// </summary>
    [Get("/address/geolocate")]
    Task<SuggestResponse> Geolocate(
        [AliasAs("lat")] float lat,
        [AliasAs("lon")] float lon,
        [AliasAs("count")] int maxSuggestions,
        [AliasAs("radius_meters")] int searchRadiusMeters,
        CancellationToken cancellationToken = default);
}
