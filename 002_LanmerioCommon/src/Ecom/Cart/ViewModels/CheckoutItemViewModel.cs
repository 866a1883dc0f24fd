/*
 * Builds the display strings of one placed order from an OrderDetailsDto, all in the constructor,
 * so every property is fixed afterwards. Only the first delivery shapes the row, and the order
 * counts as paid when any payment has a positive sum.
 */
using System;
using System.Linq;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Ecom.Cart.ViewModels;

/// <summary>
/// One placed order in the list of the checkout success screen.
/// </summary>
public class CheckoutItemViewModel : IDisposable
{
    public CheckoutItemViewModel(OrderDetailsDto orderDetails)
    {
        // With a null or empty Deliveries array, delivery is null: the receiving method falls back
        // and the time text stays empty.
        var delivery = orderDetails.Deliveries?.FirstOrDefault();

        Name = $"Заказ №{orderDetails.Order.Number}";
        // A null payments array, or sums that are all null or zero, give false; sums [0, 250.5]
        // give true.
        IsPayed = orderDetails.Payments?.Any(p => p.Sum > 0) ?? false;
        Status = IsPayed ? "Оплачен" : "Не оплачен";
        // This must be set before DeliveryTypeAndTime, which reads it to choose between delivery
        // and pickup.
        ReceivingMethod = delivery?.MethodId ?? ReceivingMethod.RegionDefault;
        // A delivery with a date and time "10:00–12:00" gives "Доставка: <long date>,
        // 10:00–12:00"; without a date only the time follows the colon, and a null time leaves it
        // empty.
        DeliveryTypeAndTime = delivery == null
            ? string.Empty
            : $"{(ReceivingMethod.IsDelivery() ? "Доставка" : "Самовывоз")}: " +
              $"{(delivery.Date.HasValue ? DateTimeExtensions.ToLongDateWithFullMonth(delivery.Date.Value) + ", " : string.Empty)}{delivery.Time}";
        // N2 formats with two decimals using the current culture's separators.
        Price = $"{orderDetails.Order.Price:N2} ₽";
        ShopName = orderDetails.Shop?.Name ?? string.Empty;
    }

    public string Name { get; }

    public string Status { get; }

    public string DeliveryTypeAndTime { get; }

    public string Price { get; }

    public string ShopName { get; }

    public bool IsPayed { get; }

    public ReceivingMethod ReceivingMethod { get; }

    public void Dispose()
    {
    }
}
