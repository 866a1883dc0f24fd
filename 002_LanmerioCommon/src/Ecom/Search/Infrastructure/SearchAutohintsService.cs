using Lanmerio.Common.Base;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Ecom.Search.Models;
using Lanmerio.Common.Extensions;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.Search.Infrastructure;

/// <summary>
/// Holds the three hint lists shown while typing. Each new call cancels the previous lookup, and
/// only the last pending request may clear the lists after a failure.
/// </summary>
public sealed class SearchAutohintsService
{
    // Flag indicating how many unfinished async requests there have been.
    // Last one is responsible for the hiding / clearing the autohints
    private int _pendingRequests = 0;

    private readonly SearchProductsService _searchProductsService;
    private readonly IEcomContext _ecomContext;
    private readonly IAdminContext _adminContext;

    private CancellationTokenSource _updateAutohintsCancellation = new();

    public ObservableRangeCollection<SearchAutofillItemViewModel> Autofills { get; } = new();
    public ObservableRangeCollection<SearchTextRecomItemViewModel> PopularRecoms { get; } = new();
    public ObservableRangeCollection<SearchCategoryRecomItemViewModel> CategoryRecoms { get; } = new();
    
    public SearchAutohintsService(SearchProductsService searchProductsService,
        IEcomContext ecomContext,
        IAdminContext adminContext)
    {
        _searchProductsService = searchProductsService;
        _ecomContext = ecomContext;
        _adminContext = adminContext;
    }

    public bool AutohintsAvailable { get; private set; }
    public bool PopularRecomsAvailable { get; private set; }
    public bool CategoryRecomsAvailable { get; private set; }

    public void ResetState()
    {
        Autofills.Clear();
        PopularRecoms.Clear();
        CategoryRecoms.Clear();
    }

    /// <summary>
    /// Updates the autohints, is usually used only to update the current state of the autohints
    /// </summary>
    /// <param name="searchQuery"></param>
    public async Task UpdateAutohints(string searchQuery)
    {
        // Bail out early if autohints are disabled
        if (_adminContext.AppConfig?.AutohintsEnabled != true)
        {
            return;
        }

        // Forces the rest of the method to run as a continuation, so the caller is never blocked
        // by the setup below.
        await Task.Yield();
        
        // Swapping in the new source before cancelling the old one keeps exactly one live token,
        // the newest. The replaced source is cancelled and then disposed.
        var cts = new CancellationTokenSource();
        
        // Cancel the previous cts and assign new one
        using (var oldCTS = Interlocked.Exchange(ref _updateAutohintsCancellation, cts))
        {
            // Safely cancel the source, ensure that the previous one has been disposed
            oldCTS.Cancel();
        }
            
        // Counted after the swap, so the check at the end sees this request until it finishes.
        Interlocked.Increment(ref _pendingRequests);
        
        // Start an async task and await it
        var result = await Task.Run(() =>
        {
            return AutohintsBySearchQuery(searchQuery, cancellationToken: cts.Token);
        });
        
        // Decremented before the failure check, so a count of 0 there means no other lookup is
        // still running.
        Interlocked.Decrement(ref _pendingRequests);
        
        if (result.IsSuccess)
        {
            var value = result.Value;
            
            // Caps the lists at 5 autofills, 3 popular queries and 2 categories.
            Autofills.ReplaceRange(value.Autofills.TakeSafe(5).Select(f =>
                new SearchAutofillItemViewModel(f)));
            PopularRecoms.ReplaceRange(value.Populars.TakeSafe(3).Select(f =>
                new SearchTextRecomItemViewModel(f)));

            // This one is meaningful only if we have a non empty text, otherwise just clear the result set
            if (string.IsNullOrEmpty(searchQuery))
            {
                CategoryRecoms.Clear();
            }
            else
            {
                CategoryRecoms.ReplaceRange(value.Categories.TakeSafe(2).Select(f =>
                    new SearchCategoryRecomItemViewModel(value, searchQuery, f)));
            }

            // The flags change only on success. A failed lookup leaves them as they were, even
            // when the lists get cleared.
            AutohintsAvailable = Autofills.Count > 0;
            PopularRecomsAvailable = PopularRecoms.Count > 0;
            CategoryRecomsAvailable = CategoryRecoms.Count > 0;
        }

        // Example: request A fails while B is still running, so the count is 1 and the current
        // hints stay. If B then fails, the count is 0 and everything is cleared.
        if (result.IsFailure && _pendingRequests == 0)
        {
            // Only hide / clear if the last request failed
            ResetState();
        }
    }

    private async Task<Result<SearchAutohintsResult, Base.Errors.Domain.DomainError>> AutohintsBySearchQuery(string query,
        CancellationToken cancellationToken = default)
    {
        // Results are scoped to the store that is active at call time.
        var result = await _searchProductsService.AutohintsBySearchQuery(query, _ecomContext.ActiveStore.Id, cancellationToken);
        
        if (result.IsFailure)
        {
            return Result.Failure<SearchAutohintsResult, Base.Errors.Domain.DomainError>(result.Error);
        }
        
        return Result.Success<SearchAutohintsResult, Base.Errors.Domain.DomainError>(result.Value);
    }
}
