/*
 * Presents one popular autohint in a list and exposes only its Text as Title.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Search.Models;

namespace Lanmerio.Common.Ecom.Search
{
    public sealed class SearchTextRecomItemViewModel : ElementViewModel
    {
        private readonly SearchAutohintPopular _popular;

        public SearchTextRecomItemViewModel(SearchAutohintPopular popular)
        {
            _popular = popular;
        }

        public string Title => _popular.Text;
    }
}
