/*
 * Presents one category suggestion for a search query: a title for the query, a description naming
 * the category, and the category code.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Search.Models;

namespace Lanmerio.Common.Ecom.Search;

public sealed class SearchCategoryRecomItemViewModel : ElementViewModel
{
    private readonly SearchAutohintsResult _hintResult;
    private readonly SearchAutohintCategory _category;
    private readonly string _searchQuery;

    public SearchCategoryRecomItemViewModel(SearchAutohintsResult hintResult, string searchQuery,
        SearchAutohintCategory category)
    {
        _hintResult = hintResult;
        _searchQuery = searchQuery;
        _category = category;
    }

    /// <summary>
    /// The title prefers the hint's Correction, then its Query, then the user's own query. For
    /// example, with Correction and Query both empty, the typed text is shown.
    /// </summary>
    public string Title
    {
        get
        {
            if(!string.IsNullOrEmpty(_hintResult.Correction))
                return _hintResult.Correction;
            
            return string.IsNullOrEmpty(_hintResult.Query) 
                ? _searchQuery 
                : _hintResult.Query;
        }
    }

    /// <summary>
    /// Puts a fixed Russian prefix, "In category", before the category name.
    /// </summary>
    public string Description => "В категории " + _category.Name;

    public string Code => _category.Code;
}
