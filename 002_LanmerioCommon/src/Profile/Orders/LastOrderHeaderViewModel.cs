/*
 * Builds the header for the latest order from its price text and a delivery label that combines a
 * method word, the day and the month name.
 */
using System;
using Lanmerio.Common.Profile.Orders.Models;

namespace Lanmerio.Common.Profile.Orders
{
    public class LastOrderHeaderViewModel : OrderItemHeaderVm
    {
        public string PriceText { get; }
        public override string DeliveryTimeText { get; }

        public LastOrderHeaderViewModel(OrderListModel order, string priceText) : base(order, true)
        {
            PriceText = priceText;
            // Only Drive, Delivery and ExpressDelivery get a label; BySelf or any other method
            // throws ArgumentOutOfRangeException during construction. dd pads the day, so the 5th
            // shows as 05, followed by the full month name.
            DeliveryTimeText = order.DeliveryMethod switch
            {
                Enums.DeliveryMethod.Drive => $"Авто {order.DeliveryDate:dd MMMM}",
                Enums.DeliveryMethod.Delivery => $"Доставка {order.DeliveryDate:dd MMMM}",
                Enums.DeliveryMethod.ExpressDelivery => $"Экспресс {order.DeliveryDate:dd MMMM}",
                Enums.DeliveryMethod.BySelf => throw new ArgumentOutOfRangeException(),
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
