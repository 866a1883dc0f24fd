/*
 * Refit interface for the catalogue search service. Refit builds the client, turning each method
 * into an HTTP call, and every call carries a Basic Authorization header taken from a constant.
 * One GET search orders results by a field and direction. The POST search sends SearchRequestDTO
 * as the JSON body. The autohints call returns hints for a partly typed query. Each call takes an
 * optional CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Ecom.Search.DTO;
using Refit;

namespace Lanmerio.Common.Ecom.Search.Infrastructure
{
    /// <summary>
    /// Product search and search hints of the catalogue.
    /// </summary>
    [Headers("Authorization: Basic " + PreProd.BASIC_AUTH_TOKEN)]
    public interface ISearchAPI
    {
        /// <summary>
        /// AliasAs sends filter[is_adult], merchantId and the ordering names as the query parameter
        /// names. The store id goes out as merchantId.
        /// </summary>
        [Get("/catalog/search")]
        Task<SearchResultDTO> SearchProductsByQueryAsync(
            [AliasAs("query")] string query,
            [AliasAs("merchantId")] int storeId,
            [AliasAs("filter[is_adult]")] bool? isAdult,
            [AliasAs("orderField")] string orderField,
            [AliasAs("orderDirection")] string orderDirection,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The query, store and flags go in the query string, the filters and sort in the body.
        /// </summary>
        [Post("/catalog/search")]
        Task<SearchResultDTO> ProductsBySearchQuery(
            [AliasAs("query")] string query,
            [AliasAs("merchantId")] int storeId,
            [AliasAs("filter[is_adult]")] bool? isAdult,
            [Body] SearchRequestDTO searchRequest,
            [AliasAs("showHidden")] int? showHidden,
            [AliasAs("channel")] string? channel,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the same store, showHidden and channel parameters as the POST search, but without
        /// filters, and returns the hint lists.
        /// </summary>
        [Get("/catalog/search/autohints")]
        Task<SearchAutohintsResultDTO> AutohintsBySearchQuery(
            [AliasAs("query")] string query,
            [AliasAs("merchantId")] int storeId,
            [AliasAs("showHidden")] int? showHidden,
            [AliasAs("channel")] string? channel,
            CancellationToken cancellationToken = default);
    }
}
