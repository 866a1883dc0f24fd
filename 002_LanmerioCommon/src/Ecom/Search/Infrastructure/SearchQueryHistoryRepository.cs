/*
 * Keeps the list of recent search queries, newest first, in memory and saves it to the cache under
 * one fixed key after every change. The list is loaded from the cache once, on first use. Later
 * calls work on the same collection instance that GetSearchQueryHistory returns.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Ecom.Search.Infrastructure;

public class SearchQueryHistoryRepository
{
    private const int SEARCH_HISTORY_ENTRIES_MAX = 20;
    private const string CacheKey = "Search_query_history";
    private readonly ICache _cache;
    private ObservableRangeCollection<string> _queryHistory;

    public SearchQueryHistoryRepository(ICache cache)
    {
        _cache = cache;
    }

    public async Task AddSearchQueryEntry(string entry) 
    {
        // The first call loads the list from the cache.
        var history = _queryHistory ?? await GetSearchQueryHistory();

        // The lookup ignores case, so a repeated query moves the entry already stored, with its
        // first-seen casing, to the front.
        int ix = history.IndexOfIgnoreCase(entry);
        if (ix >= 0) 
        {
            if(history.Count> 1)
                history.Move(ix, 0);
        }
        else 
        {
            // Trimming to 19 before the insert keeps the list at 20 entries at most: with 20
            // stored, one is dropped from the end and the new entry takes the front.
            while (history.Count >= SEARCH_HISTORY_ENTRIES_MAX)
            {
                history.RemoveAt(history.Count - 1);
            }

            history.Insert(0, entry);
        }

        await _cache.Save(CacheKey, history);
    }

    public async Task<ObservableRangeCollection<string>> GetSearchQueryHistory() 
    {
        if(_queryHistory == null) 
        {
            var result = await _cache.TryGet<List<string>>(CacheKey);

            // A cache miss gives an empty history.
            _queryHistory = new ObservableRangeCollection<string>(result ?? []);
        }
        

        return _queryHistory;
    }

    public async Task RemoveSearchHistoryItem(string entry) 
    {
        if (_queryHistory == null)
            await GetSearchQueryHistory();

        _queryHistory.Remove(entry);

        await _cache.Save(CacheKey, _queryHistory);
    }

    public async Task ClearSearchHistory() 
    {
        // The shared instance is cleared before the field is dropped, so callers holding it see it
        // empty. The next read reloads from the cache, which has been emptied.
        _queryHistory?.Clear();
        _queryHistory = null;

        await _cache.Remove(CacheKey);
    }
}
