/*
 * Wraps a Category for display, forwarding its fields read-only and adding two settable flags
 * whose changes raise property-changed notifications through the attribute-generated interface.
 */
using Lanmerio.Common.Ecom;
using PropertyChanged;
using System.Collections.Generic;

namespace Lanmerio.Common.Home;

[AddINotifyPropertyChangedInterface]
public class CategoryItemViewModel
{
    public CategoryItemViewModel(Category category)
    {
        Category = category;
    }

    public Category Category { get; }

    public long Id => Category.Id;

    public string Title => Category.Name;

    public CategoryType CategoryType => Category.Type;

    public List<Category> Categories => Category.Items;

    public string Code => Category.Code;

    /// <summary>
    /// True only for this one exact code, compared case-sensitively.
    /// </summary>
    public bool IsGradientColor => Category.Code == "tovary-dlya-dachi";

    /// <summary>
    /// Plain UI state, never read from or written to Category.
    /// </summary>
    public bool IsExpanded { get; set; }

    public bool IsHighlighted { get; set; }
}
