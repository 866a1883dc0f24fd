using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Ecom.Products.Modifications;

/// <summary>
/// One modification of a product (size, colour ...) with a view model per value; at most one
/// value is selected.
/// </summary>
public class ProductModificationItemViewModel : BaseItemViewModel, IModificationItemViewModel
{
    private ModificationValueViewModel _selectedValue;

    /// <summary>
    /// The value view models are disposed with the owner's disposables.
    /// </summary>
    public ProductModificationItemViewModel(ProductModification modification, ICollection<IDisposable> disposables,
        IEcomImageLinkProvider ecomImageLinkProvider)
    {
        Modification = modification;
        Values = modification.Values
            .Select(v => new ModificationValueViewModel(v, false, ecomImageLinkProvider))
            .ToList();

        foreach (var value in Values)
        {
            disposables.Add(value);
        }
    }

    public ProductModification Modification { get; }

    public IList<ModificationValueViewModel> Values { get; }

    public bool IsValueSelected => _selectedValue != null;

    public string ModificationTitle => $"{Modification.Name}:";

    public string ModificationHint => "Не выбрано";

    public string ModificationValue => _selectedValue?.Text ?? string.Empty;

    /// <summary>
    /// Selects the value and deselects the others of this modification.
    /// </summary>
    public void OnSelectValue(ModificationValueViewModel value)
    {
        foreach (var other in Values.Where(v => v != value))
        {
            other.Selected = false;
        }

        value.Selected = true;
        _selectedValue = value;
        RaisePropertyChanged(nameof(ModificationValue));
        RaisePropertyChanged(nameof(IsValueSelected));
    }
}
