using Lanmerio.Common.Ecom.AddressStoreSelection;

namespace Lanmerio.Android;

/// <summary>
/// Icon of a receiving method, the same icons the cart's progress bar shows.
/// </summary>
public static class ReceiveMethodConverter
{
    public static int FromReceiveMethodToIcon(ReceivingMethod receivingMethod) => receivingMethod switch
    {
        ReceivingMethod.Pickup => Resource.Mipmap.ic_progress_self,
        ReceivingMethod.CarPickup => Resource.Mipmap.ic_progress_car,
        ReceivingMethod.Delivery or ReceivingMethod.ExpressDelivery => Resource.Mipmap.ic_progress_depot,
        _ => Resource.Mipmap.ic_progress_pedestrian
    };
}
