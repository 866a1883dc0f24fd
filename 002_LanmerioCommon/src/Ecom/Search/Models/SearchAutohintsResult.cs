/*
 * Bundles one autohint response: the Query and Correction strings plus three lists of popular,
 * autofill and category hints, stored exactly as given, so a null list stays null.
 */
using System.Collections.Generic;

namespace Lanmerio.Common.Ecom.Search.Models
{
    public class SearchAutohintsResult
    {
        public SearchAutohintsResult(string query, string correction,
            List<SearchAutohintPopular> populars, List<SearchAutohintAutofill> autofills,
            List<SearchAutohintCategory> categories)
        {
            Query = query;
            Correction = correction;
            Populars = populars;
            Autofills = autofills;
            Categories = categories;
        }

        /// <summary>
        /// Query and Correction are get-only, so only the constructor sets them, while the three
        /// lists can be replaced later.
        /// </summary>
        public string Query { get; }

        public string Correction { get; }

        public List<SearchAutohintPopular> Populars { get; set; }

        public List<SearchAutohintAutofill> Autofills { get; set; }

        public List<SearchAutohintCategory> Categories { get; set; }
    }
}
