using System.Collections.Generic;
using System.Linq;

namespace Lanmerio.Common.Ecom.Products.ViewModels;

/// <summary>
/// A row of the product's variants for one property: its title and the values to switch to.
/// </summary>
public class ProductGluingRowViewModel
{
    public ProductGluingRowViewModel(string title, IEnumerable<GluingValueViewModel> values)
    {
        Title = title;
        Values = values.ToList();
    }

    public string Title { get; }

    public List<GluingValueViewModel> Values { get; }
}
