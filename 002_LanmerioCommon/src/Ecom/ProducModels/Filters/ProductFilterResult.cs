/*
 * Carries the outcome of a filter query: the available filters, redirects, a product count and the
 * chosen filter values. It also rewrites those chosen values into request keys by matching them to
 * filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Ecom.ProducModels.Filters
{
    public sealed class ProductFilterResult
    {
        public ProductFilterResult(
            IReadOnlyList<ProductFilter> filters,
            IReadOnlyList<RequestRedirect> requiredRedirects,
            int productCount,
            IReadOnlyDictionary<string, object> selectedFilters)
        {
            Filters = filters;
            RequiredRedirects = requiredRedirects;
            ProductCount = productCount;
            SelectedFilters = selectedFilters;
        }

        /// <summary>
        /// Each call builds new empty collections, so IsFiltersSelected is false and
        /// GetSelectedFiltersForRequest returns an empty dictionary.
        /// </summary>
        public static ProductFilterResult Empty()
            => new(
                Array.Empty<ProductFilter>(),
                Array.Empty<RequestRedirect>(),
                0, new Dictionary<string, object>());


        public IReadOnlyList<ProductFilter> Filters { get; }

        public IReadOnlyList<RequestRedirect> RequiredRedirects { get; }

        public int ProductCount { get; }
        
        public IReadOnlyDictionary<string, object> SelectedFilters { get; }

        /// <summary>
        /// The adult flag alone does not count: {is_adult} gives false, while {is_adult, brand}
        /// gives true.
        /// </summary>
        public bool IsFiltersSelected =>
            SelectedFilters.Where(f => f.Key != ProductFilter.IS_ADULT).Any();

        public IReadOnlyDictionary<string, object> GetSelectedFiltersForRequest()
        {
            var result = new Dictionary<string, object>();
            // This is an inner join of key against Code, so selected keys with no matching filter
            // are dropped. A brand filter with Url "b" turns {"brand": x} into {"b": x}.
            result.AddCollection(SelectedFilters
                .Join(Filters,
                    i => i.Key,
                    j => j.Code,
                    (i, j) => new KeyValuePair<string, object>(j.Url ?? j.Code, i.Value)));

            return result;
        }
    }
}
