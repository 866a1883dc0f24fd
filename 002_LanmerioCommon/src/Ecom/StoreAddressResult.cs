/*
 * Immutable bundle of a chosen store, a delivery address and a receiving method. All three are set
 * once in the constructor without checks, so any of them may be null.
 */
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.AddressStoreSelection;

namespace Lanmerio.Common.Ecom;

public class StoreAddressResult
{
    public StoreAddressResult(Store store, DeliveryAddress deliveryAddress, ReceivingMethod receivingMethod)
    {
        Store = store;
        DeliveryAddress = deliveryAddress;
        ReceivingMethod = receivingMethod;
    }

    public Store Store { get; }

    public DeliveryAddress DeliveryAddress { get; }

    public ReceivingMethod ReceivingMethod { get; }
}
