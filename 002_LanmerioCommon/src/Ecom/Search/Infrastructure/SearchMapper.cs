/*
 * Converts search-result and autohint DTOs into domain models. The search mapping keeps null
 * collections as null rather than empty, and builds a new dictionary of selected filters. The
 * autohint mapping projects each list element by element.
 */
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Search.DTO;
using Lanmerio.Common.Ecom.Search.Models;

namespace Lanmerio.Common.Ecom.Search.Infrastructure;

public static class SearchMapper
{
    public static SearchResult Map(SearchResultDTO dto)
    {
        var result = new SearchResult
        {
            Items = MapItems(dto),
            Filters = MapFilters(dto),
            SelectedFilters = dto.SelectedFilters?.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
            Sort = dto.Sort,
            Count = dto.Count,
        };

        return result;
    }

    private static Dictionary<string, ProducModels.CategoryWithProduct>? MapItems(SearchResultDTO dto)
    {
        if (dto.Items is null)
        {
            return null;
        }
        
        var result = new Dictionary<string, ProducModels.CategoryWithProduct>();

        foreach (var item in dto.Items)
        {
            // Keys come from position: the first item gets "blank", then "blank1", "blank2", so
            // three items give blank, blank1, blank2. Because result.Count grows with each Add, no
            // key repeats.
            result.Add(result.Count == 0 ? "blank" : $"blank{result.Count}", item.Map());
        }
        
        return result;
    }

    private static List<SearchFilter>? MapFilters(SearchResultDTO dto)
    {
        // An empty filter list is treated the same as a missing one and yields null, not an empty
        // list.
        if (dto.Filters is null || dto.Filters.Count < 1)
        {
            return null;
        }
        
        return dto.Filters.Select(Map).ToList();
    }

    private static SearchFilter Map(SearchResultFilterDTO dto)
    {
        // Filter items are copied only when present, so a null Items list stays null.
        return new SearchFilter(
            dto.Name,
            dto.Code,
            dto.Type,
            dto.Sort,
            dto.Min,
            dto.Max,
            dto.Disabled,
            dto.Items?.Select(item => new SearchFilterMultiItem(item.Name, item.Code, item.Disabled, item.Counter)).ToList()
        );
    }

    #region Search Autohints

    /// <summary>
    /// This mapping assumes Data and its Populars, Autofills and Categories lists are non-null,
    /// since each is dereferenced directly.
    /// </summary>
    public static SearchAutohintsResult Map(SearchAutohintsResultDTO dto)
    {
        return new SearchAutohintsResult(
            dto.Data.Query,
            dto.Data.Correction,
            dto.Data.Populars.Select(d => new SearchAutohintPopular(d.Text, d.Amount)).ToList(),
            dto.Data.Autofills.Select(d => new SearchAutohintAutofill(d.Text, d.FullText)).ToList(),
            dto.Data.Categories.Select(d => new SearchAutohintCategory(d.Id, d.Code, d.Name)).ToList()
            );
    }

    #endregion
}
