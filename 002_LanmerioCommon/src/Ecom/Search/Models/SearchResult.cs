/*
 * Groups a search response: products keyed by string, the filter list, selected filter values and
 * a count; Sort starts as "default".
 */
using System.Collections.Generic;
using Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Ecom.Search.Models
{
    public class SearchResult
    {
        public Dictionary<string, CategoryWithProduct> Items { get; set; }

        public List<SearchFilter> Filters { get; set; }

        public Dictionary<string, object> SelectedFilters { get; set; }

        public string Sort { get; set; } = "default";

        public int Count { get; set; }
    }
}
