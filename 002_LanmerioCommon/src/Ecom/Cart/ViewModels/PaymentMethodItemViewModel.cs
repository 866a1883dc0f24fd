/*
 * Holds display state for one payment-method entry in the cart: the source DTO, the selected,
 * active and visible flags, the name, the price as text and as a number, the quantity and the
 * payment type.
 */
using Lanmerio.Common.Ecom.Cart.Enums;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Extensions;
using System.ComponentModel;


namespace Lanmerio.Common.Ecom.Cart.ViewModels;

public class PaymentMethodItemViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;
    public PaymentMethodDto? PaymentMethodDto { get; set; }
    public bool IsSelected { get; set; }
    public bool IsActive { get; set; }
    public bool IsVisible { get; set; }
    public string? Name { get; set; }
    public string? Price { get; set; }
    public decimal PriceValue { get; set; }

    public int Quantity { get; set; }

    /// <summary>
    /// Read-only and computed on each read from Quantity through the ToProductsCount extension, so
    /// it always follows the current Quantity.
    /// </summary>
    public string QuantityText
    {
        get
        {
            return Quantity.ToProductsCount();
        }
    }

    public PaymentType PaymentType { get; set; }
}
