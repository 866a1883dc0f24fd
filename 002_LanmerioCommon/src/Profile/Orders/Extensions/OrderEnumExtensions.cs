/*
 * Turns order enums into the Russian labels shown to users, and turns a delivery method into the
 * ReceivingMethod enum from the store selection namespace. Each switch returns an empty string for
 * any value it does not list, or RegionDefault when converting to ReceivingMethod. Adding an enum
 * member without a case here therefore gives a blank label rather than an exception.
 */
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Profile.Orders.Enums;

namespace Lanmerio.Common.Profile.Orders.Extensions;

public static class OrderEnumExtensions
{
    public static string ConvertToString(this CustomerStatus status)
    {
        return status switch
        {
            CustomerStatus.Canceled => "Отменен",
            CustomerStatus.Completed => "Заказ выполнен",
            CustomerStatus.ReadyToIssue => "Готов к выдаче",
            CustomerStatus.Delivered => "Доставлен",
            CustomerStatus.OnWay => "В пути",
            CustomerStatus.InProcessBuild => "В процессе сборки",
            CustomerStatus.InForm => "В процессе оформления",
            CustomerStatus.Takeout => "Уже несём!",
            _ => string.Empty
        };
    }

   

    public static string ConvertToString(this DeliveryMethod method)
    {
        return method switch
        {
            DeliveryMethod.BySelf => "Магазин для самовывоза",
            DeliveryMethod.Delivery => "Доставка по адресу",
            DeliveryMethod.ExpressDelivery => "Экспресс-доставка",
            DeliveryMethod.Drive => "Авто",
            _ => string.Empty,
        };
    }

    /// <summary>
    /// True only for Delivery and ExpressDelivery; BySelf and Drive give false.
    /// </summary>
    public static bool IsDelivery(this DeliveryMethod deliveryMethod)
    {
        return deliveryMethod is DeliveryMethod.Delivery or DeliveryMethod.ExpressDelivery;
    }

    /// <summary>
    /// Maps one to one: BySelf becomes Pickup and Drive becomes CarPickup, while any unlisted value
    /// falls back to RegionDefault.
    /// </summary>
    public static ReceivingMethod ConvertToReceivingMethod(this DeliveryMethod method)
    {
        return method switch
        {
            DeliveryMethod.Delivery => ReceivingMethod.Delivery,
            DeliveryMethod.ExpressDelivery => ReceivingMethod.ExpressDelivery,
            DeliveryMethod.BySelf => ReceivingMethod.Pickup,
            DeliveryMethod.Drive => ReceivingMethod.CarPickup,
            _ => ReceivingMethod.RegionDefault,
        };
    }
    /// <summary>
    /// Only Online and Offline have labels; any other value gives an empty string.
    /// </summary>
    public static string ConvertToString(this PaymentMethod method)
    {
        return method switch
        {
            PaymentMethod.Online => "Оплата картой",
            PaymentMethod.Offline => "Оплата при получении",
            _ => string.Empty,
        };
    }
}
