using System.Collections.Generic;

namespace Lanmerio.Common.Ecom.Products.Modifications;

/// <summary>
/// A modification of a product with its values to choose from and the value chosen.
/// </summary>
public interface IModificationItemViewModel
{
    ProductModification Modification { get; }

    IList<ModificationValueViewModel> Values { get; }

    bool IsValueSelected { get; }

    string ModificationTitle { get; }

    string ModificationHint { get; }

    string ModificationValue { get; }

    void OnSelectValue(ModificationValueViewModel value);
}
