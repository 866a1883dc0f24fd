using System.Collections.Generic;

namespace Lanmerio.Common.Ecom.Products.Modifications;

/// <summary>
/// A screen on which the modifications of a product are chosen.
/// </summary>
public interface IModificationsViewModel
{
    IReadOnlyList<IModificationItemViewModel> Modifications { get; }

    void WriteSelected(IModificationItemViewModel vmMod, ModificationValueViewModel vmVal);
}
