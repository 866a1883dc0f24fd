/*
 * Codes 1 to 4 match ReceivingMethod's Delivery through ExpressDelivery numerically.
 */
namespace Lanmerio.Common.Ecom.DTO
{
    public enum ReceiveMethod
    {
        Unknown = 0,
        Delivery = 1,
        Pickup = 2,
        CarPickup = 3,
        ExpressDelivery = 4
    }
}
