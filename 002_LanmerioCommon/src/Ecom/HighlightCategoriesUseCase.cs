/*
 * Sets IsHighlighted on every category view model whose CategoryType is in the highlighted set; it
 * never clears the flag on other categories.
 */
using Lanmerio.Common.Home;

namespace Lanmerio.Common.Ecom;

public class HighlightCategoriesUseCase
{
    private readonly IEnumerable<CategoryType> _highlightedCategories = new List<CategoryType>();

    public void Execute(IEnumerable<CategoryItemViewModel> categories)
    {
        categories.Where(x => _highlightedCategories.Contains(x.CategoryType))
            .ToList()
            .ForEach(x => x.IsHighlighted = true);
    }
}
