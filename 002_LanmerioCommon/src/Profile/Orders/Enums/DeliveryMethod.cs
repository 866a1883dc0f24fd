namespace Lanmerio.Common.Profile.Orders.Enums;

/// <summary>
/// Values are explicit and start at 1, so they must match the server's codes.
/// </summary>
public enum DeliveryMethod
{
    Delivery        = 1, // Доставка
    BySelf          = 2, // Самовывоз
    Drive           = 3, // Drive
    ExpressDelivery = 4, // Экспресс доставка
}
