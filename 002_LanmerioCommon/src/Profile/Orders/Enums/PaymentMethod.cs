/*
 * Order payment methods; values start at 1, so zero matches none.
 */
namespace Lanmerio.Common.Profile.Orders.Enums;

public enum PaymentMethod
{
    Online     = 1, // Онлайн
    Offline    = 2,
}
