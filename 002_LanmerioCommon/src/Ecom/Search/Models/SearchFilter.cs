/*
 * Describes one search filter as the constructor receives it: a display Name, a Code, a
 * SearchFilterType, an integer Sort, optional Min and Max bounds, an optional Disabled flag and a
 * list of SearchFilterMultiItem options.
 */
using System.Collections.Generic;

namespace Lanmerio.Common.Ecom.Search.Models
{
    public class SearchFilter
    {
        public SearchFilter(string name, string code, SearchFilterType type, int sort,
            int? min, int? max, bool? disabled, List<SearchFilterMultiItem> items)
        {
            Name = name;
            Code = code;
            Type = type;
            Sort = sort;
            Min = min;
            Max = max;
            Disabled = disabled;
            Items = items;
        }

        public string Name { get; set; }

        public string Code { get; set; }

        public SearchFilterType Type { get; set; }

        public int Sort { get; set; }

        /// <summary>
        /// Min, Max and Disabled are nullable, so null is a separate state from zero or false.
        /// </summary>
        public int? Min { get; set; }

        public int? Max { get; set; }

        public bool? Disabled { get; set; }

        public List<SearchFilterMultiItem> Items { get; set; }
    }
}
