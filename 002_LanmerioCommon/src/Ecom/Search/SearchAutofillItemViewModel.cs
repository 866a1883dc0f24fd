/*
 * Wraps a search autofill hint for display. Text and FullText are read from the wrapped item on
 * each access.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Search.Models;

namespace Lanmerio.Common.Ecom.Search;

public sealed class SearchAutofillItemViewModel : ElementViewModel
{
    private readonly SearchAutohintAutofill _item;

    public SearchAutofillItemViewModel(SearchAutohintAutofill item)
    {
        _item = item;
    }

    public string Text => _item.Text;
    public string FullText => _item.FullText;
}
