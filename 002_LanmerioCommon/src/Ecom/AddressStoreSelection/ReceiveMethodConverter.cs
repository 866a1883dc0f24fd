/*
 * Maps a receiving method to the fixed Russian label shown for it. Delivery and express delivery
 * share one label.
 */
using Lanmerio.Common.Ecom.Address;

namespace Lanmerio.Common.Ecom.AddressStoreSelection;

public static class ReceiveMethodConverter
{
    public static string FromReceiveModeToString(ReceivingMethod receiveInfoMode)
    {
        // Any value outside these five cases throws NotSupportedException rather than returning a
        // default label.
        return receiveInfoMode switch
        {
            ReceivingMethod.RegionDefault => "Ваш регион:",
            ReceivingMethod.Delivery => "Привезем заказ домой:",
            ReceivingMethod.ExpressDelivery => "Привезем заказ домой:",
            ReceivingMethod.Pickup => "Самовывоз",
            ReceivingMethod.CarPickup => "Авто",
            _ => throw new NotSupportedException(),
        };
    }
}
