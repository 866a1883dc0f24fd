/*
 * One row of a city list: a display name and a selection flag that raises a change notification
 * only when the value actually changes. Its setter is internal, so code outside the assembly
 * cannot toggle it.
 */
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;

public class CityItemViewModel : BaseItemViewModel
{
    private bool _selected;

    public string Name { get; }

    public bool Selected
    {
        get => _selected;
        internal set
        {
            if (_selected == value)
            {
                return;
            }
            _selected = value;
            RaisePropertyChanged(nameof(Selected));
        }
    }

    public CityItemViewModel(string name, bool selected)
    {
        Name = name;
        Selected = selected;
    }
}
