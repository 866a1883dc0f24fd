/*
 * Name–value pair for a list item modification; the constructor turns "Color" into "Color: ".
 */
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Ecom.Cart.ViewModels;

public class ListItemModificationValueViewModel
{
    public ListItemModificationValueViewModel(string name, string value)
    {
        Name = name + ": ";
        Value = value;
    }

    public string Name { get; private set; }

    public string Value { get; private set; }
}
