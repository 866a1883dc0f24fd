namespace Lanmerio.Common.Ecom.AddressStoreSelection;

public static class ReceivingMethodExtensions
{
    /// <summary>
    /// Ordinary and express delivery bring the order to the customer's address; the other methods
    /// hand it over at a store.
    /// </summary>
    public static bool IsDelivery(this ReceivingMethod receivingMethod)
    {
        return receivingMethod is ReceivingMethod.Delivery or ReceivingMethod.ExpressDelivery;
    }
}
