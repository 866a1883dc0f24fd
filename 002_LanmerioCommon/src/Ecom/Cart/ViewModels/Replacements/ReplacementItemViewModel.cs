/*
 * Wraps one replacement option for a cart item, copying name, id and default flag from the DTO; an
 * option marked as default also starts out selected.
 */
using Lanmerio.Common.Ecom.Replacements;
using System.ComponentModel;

namespace Lanmerio.Common.Ecom.Cart.ViewModels.Replacements;

public class ReplacementItemViewModel: INotifyPropertyChanged
{
    public ReplacementItemViewModel(ReplacementDto dto) 
    {
        Name = dto.Name;
        Id = dto.Id;
        IsDefault = IsSelected = dto.IsDefault;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public bool IsSelected { get; set; }
    public string Name { get; }
    public int Id { get; }
    public bool IsDefault { get; }
}
