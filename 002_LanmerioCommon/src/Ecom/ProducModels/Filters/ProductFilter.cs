/*
 * Immutable description of one product filter that keeps every value exactly as passed to the
 * constructor. ProductFilterResult matches its Code against selected-filter keys, and
 * ProductFilterExtensions decides from Type, IsForActive and Disabled whether it is shown.
 */
using System.Collections.Generic;

namespace Lanmerio.Common.Ecom.ProducModels.Filters
{
    public sealed class ProductFilter
    {
        /// <summary>
        /// This is the selected-filter key that ProductFilterResult.IsFiltersSelected ignores.
        /// </summary>
        public const string IS_ADULT = "is_adult";
        public const string BRAND = "brand";

        public ProductFilter(
            string name,
            string code,
            string url,
            ProductFilterType type,
            bool isFixed,
            bool isUrlContain,
            int positionInUrl,
            int sort,
            int? min,
            int? max,
            bool? disabled,
            bool isForActive,
            IReadOnlyList<ProductFilterMultiItem> items)
        {
            Name = name;
            Code = code;
            Url = url;
            Type = type;
            IsFixed = isFixed;
            IsUrlContain = isUrlContain;
            PositionInUrl = positionInUrl;
            Sort = sort;
            Min = min;
            Max = max;
            Disabled = disabled;
            IsForActive = isForActive;
            Items = items;
        }

        public string Name { get; }

        public string Code { get; }

        /// <summary>
        /// Used instead of Code as the request key whenever it is not null.
        /// </summary>
        public string Url { get; }

        public ProductFilterType Type { get; }

        public bool IsFixed { get; }

        public bool IsUrlContain { get; }

        public int PositionInUrl { get; }

        public int Sort { get; }

        public int? Min { get; }

        public int? Max { get; }

        /// <summary>
        /// For MultiCheck and Range filters, null hides the filter just as true does, since display
        /// needs Disabled == false.
        /// </summary>
        public bool? Disabled { get; }

        public bool IsForActive { get; }

        public IReadOnlyList<ProductFilterMultiItem> Items { get; }
    }
}
