/*
 * Runs product search and search-suggestion (autohint) requests through the request executor, then
 * converts each result into a domain model or a domain error. Both calls pass the same fixed 0 and
 * "M" arguments to the search API. Response DTOs are turned into models by SearchMapper, and
 * failures by ToBaseDomainError.
 */
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Ecom.Search.DTO;
using Lanmerio.Common.Ecom.Search.Models;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.Search.Infrastructure;

public class SearchProductsService
{
    private readonly ISearchAPI _searchAPI;
    private readonly IRequestExecutor _requestExecutor;

    public SearchProductsService(ISearchAPI searchAPI, IRequestExecutor requestExecutor)
    {
        _searchAPI = searchAPI;
        _requestExecutor = requestExecutor;
    }

    public async Task<Result<SearchResult, Base.Errors.Domain.DomainError>> ProductsBySearchQuery(string query, int storeId, bool? isAdult, SearchRequestDTO request)
    {
        // A successful response whose Items is null or empty becomes a failure: a NotFound status
        // error, which Map then turns into a domain error. No cancellation token is passed to
        // Execute here.
        var productResult = (await _requestExecutor.Execute(t => _searchAPI.ProductsBySearchQuery(query, storeId, isAdult, request, 0, "M", t)).ConfigureAwait(false))
            .Ensure(res  => res.Items is { Count: > 0 },  new Base.Errors.Service.UnsuccessfulStatusCodeError(System.Net.HttpStatusCode.NotFound, null));
        return productResult.Map(
            dto => SearchMapper.Map(dto),
            err => err.ToBaseDomainError());
    }

    public async Task<Result<SearchAutohintsResult, Base.Errors.Domain.DomainError>> AutohintsBySearchQuery(string query, int storeId, CancellationToken cancellationToken = default)
    {
        // Unlike product search, an empty autohint response stays a success, and the caller's
        // token is forwarded.
        var productResult = (await _requestExecutor.Execute(t => _searchAPI.AutohintsBySearchQuery(query, storeId, 0, "M", t), cancellationToken).ConfigureAwait(false));
        return productResult.Map(
            dto => SearchMapper.Map(dto),
            err => err.ToBaseDomainError());
    }
}
