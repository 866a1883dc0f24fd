/*
 * State for the address and store picker. SetupShopsAndCities loads data for a preselected
 * ReceivingMethod and an optional Location. The Set methods then change the city by list position,
 * the method or the store, and GetStores returns the store items for a given method.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels.Abstract;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Devices.Sensors;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace Lanmerio.Common.Ecom.AddressStoreSelection
{
    public interface IAddressContext
    {
        ReceivingMethodItemViewModel SelectedReceivingMethod { get; }

        IReadOnlyList<StoreItemViewModel> GetStores(ReceivingMethod receivingMethod);
        
        Task<Result<Unit, DomainError>> SetupShopsAndCities(ReceivingMethod preselectedReceivingMethod, Location coordinates = null);
        
        void SetCity(int position);

        void SetReceivingMethod(ReceivingMethod receivingMethod);

        void SetStore(StoreItemViewModel selectedStore);
    }

    /// <summary>
    /// The EnumMember values give the wire strings; for example, CarPickup is sent as car_pickup.
    /// </summary>
    public enum ReceivingMethod
    {
        [EnumMember(Value = "default")]
        RegionDefault,
        [EnumMember(Value = "delivery")]
        Delivery,
        [EnumMember(Value = "pickup")]
        Pickup,
        [EnumMember(Value = "car_pickup")]
        CarPickup,
        [EnumMember(Value = "express_delivery")]
        ExpressDelivery,
        /// <summary>
        /// These aliases add no new values: PickUp and ShopPickup equal Pickup, CarPickUp equals
        /// CarPickup, and none of them has its own EnumMember string.
        /// </summary>
        PickUp = Pickup,
        ShopPickup = Pickup,
        CarPickUp = CarPickup
    }
}
