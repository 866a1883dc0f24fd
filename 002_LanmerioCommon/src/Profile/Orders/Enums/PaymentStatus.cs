/*
 * Order payment states; values start at 1, so zero matches none.
 */
namespace Lanmerio.Common.Profile.Orders.Enums;

public enum PaymentStatus
{
    NotPaid    = 1,
    Paid       = 2,
    Expired    = 3, // Просрочен
}
