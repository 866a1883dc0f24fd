/*
 * Abstract base for one search filter block. It holds the repository shared by all filters and the
 * current SearchFilter data, and declares the operations the repository uses to read, restore,
 * reset and clone a filter's selection. The repository swaps in refreshed data through SetFilter,
 * and selections move between instances as (code, value) tuples.
 */
using PropertyChanged;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Ecom.Search.Models;

namespace Lanmerio.Common.Ecom.Search.FilterViewModels;

/// <summary>
/// Базовый класс для реализации служебной логики по блоку фильтров товаров.
/// Устанавливает базовые и частные зависимости, описывает общую логику работы фильтров.
/// </summary>
[AddINotifyPropertyChangedInterface]
public abstract class BaseFilterItemViewModel : ElementViewModel
{
    protected readonly SearchProductsRepository _repository;
    public BaseFilterItemViewModel(SearchProductsRepository repository, SearchFilter filter)
    {
        _repository = repository;
        Filter = filter;
    }

    public SearchFilter Filter { get; private set; }
    public string Code => Filter.Code;

    /// <summary>
    /// A null Disabled flag counts as enabled.
    /// </summary>
    public bool Disabled => Filter.Disabled ?? false;

    public virtual void SetFilter(SearchFilter filter)
    {
        Filter = filter;
    }

    public abstract Tuple<string, string> GetSelectedFilterText();

    public abstract Tuple<string, object> GetSelectedFilter();

    public abstract void SetSelectedFilter(Tuple<string, object> selectedValues);

    public abstract void ResetFilter(bool raiseFilterChanged = false);

    public abstract BaseFilterItemViewModel Copy();
}
