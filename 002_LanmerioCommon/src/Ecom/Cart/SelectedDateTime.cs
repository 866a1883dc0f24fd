/*
 * Pairs a chosen delivery day with a chosen delivery time slot; both are fixed at construction.
 */
using Lanmerio.Common.Ecom.Cart.ViewModels;

namespace Lanmerio.Common.Ecom.Cart;

public class SelectedDateTime
{
    public DeliveryDateItemViewModel Day { get; }

    public DeliveryTimeItemViewModel Time { get; }

    public SelectedDateTime(DeliveryDateItemViewModel day, DeliveryTimeItemViewModel time)
    {
        Day = day;
        Time = time;
    }
}
