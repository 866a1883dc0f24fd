/*
 * Keeps one receiving-method view model each for express delivery, delivery, pickup and car
 * pickup, and tracks which one is selected. SetupShopsAndCities must succeed first. It loads all
 * city shops from the store service, builds the four models from that single store list around the
 * active store and its city, then restores a selection. SetCity and SetStore pass the same choice
 * to all four models so they stay in step whichever method is shown. GetStores and
 * SetReceivingMethod only read the models that the last successful setup created.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels.Abstract;
using CSharpFunctionalExtensions;
using System.Reactive;

namespace Lanmerio.Common.Ecom.AddressStoreSelection;

public class AddressContext : IAddressContext
{
    private readonly IEcomContext _ecomContext;
    private readonly IStoreService _storeService;

    /// <summary>
    /// Assigned only in SetupShopsAndCities, and replaced as a whole on each successful call.
    /// </summary>
    private ReceivingMethodItemViewModel ExpressDeliveryData { get; set; }
    private ReceivingMethodItemViewModel DeliveryData { get; set; }
    private ReceivingMethodItemViewModel PickupData { get; set; }
    private ReceivingMethodItemViewModel CarPickupData { get; set; }
    /// <summary>
    /// After a successful setup this always points at one of the four current models. Before setup
    /// it is null, and it stays null even when SetReceivingMethod is called.
    /// </summary>
    public ReceivingMethodItemViewModel SelectedReceivingMethod { get; private set; }

    public AddressContext(
        IEcomContext ecomContext,
        IStoreService storeService)
    {
        _ecomContext = ecomContext;
        _storeService = storeService;
    }

    /// <summary>
    /// Delivery and the pickup methods have a store list. Other methods get a new empty list.
    /// Before SetupShopsAndCities has succeeded, their fields are null.
    /// </summary>
    public IReadOnlyList<StoreItemViewModel> GetStores(ReceivingMethod receivingMethod)
    {
        return receivingMethod switch
        {
            ReceivingMethod.Delivery => DeliveryData.StoresOfSelectedCityWithCurrentReceivingMethod,
            ReceivingMethod.Pickup => PickupData.StoresOfSelectedCityWithCurrentReceivingMethod,
            ReceivingMethod.CarPickup => CarPickupData.StoresOfSelectedCityWithCurrentReceivingMethod,
            _ => new List<StoreItemViewModel>(),
        };
    }

    public async Task<Result<Unit, DomainError>> SetupShopsAndCities(ReceivingMethod preselectedReceivingMethod, Microsoft.Maui.Devices.Sensors.Location coordinates = null)
    {
        // A failed load returns before any field is touched, so models from an earlier setup and
        // the selection remain usable.
        var storesResult = await _storeService.AllCityShops(coordinates).ConfigureAwait(false);
        if (storesResult.IsFailure)
        {
            return Result.Failure<Unit, DomainError>(storesResult.Error);
        }

        var stores = storesResult.Value;
        // The method chosen in an earlier setup, so it can be carried over to the new models.
        var previousMethod = SelectedReceivingMethod == null ? ReceivingMethod.Pickup
            : ReferenceEquals(SelectedReceivingMethod, ExpressDeliveryData) ? ReceivingMethod.ExpressDelivery
            : ReferenceEquals(SelectedReceivingMethod, DeliveryData) ? ReceivingMethod.Delivery
            : ReferenceEquals(SelectedReceivingMethod, CarPickupData) ? ReceivingMethod.CarPickup
            : ReceivingMethod.Pickup;
        // The active store and its city seed every model. A null ActiveStore would throw here,
        // before any model is replaced.
        var selectedStore = _ecomContext.ActiveStore;
        var selectedCity = selectedStore.City;

        ExpressDeliveryData = new ReceivingMethodItemViewModel(
            _ecomContext,
            ReceivingMethod.ExpressDelivery,
            stores,
            selectedCity,
            selectedStore);

        DeliveryData = new ReceivingMethodItemViewModel(
            _ecomContext,
            ReceivingMethod.Delivery,
            stores,
            selectedCity,
            selectedStore);

        PickupData = new ReceivingMethodItemViewModel(
            _ecomContext,
            ReceivingMethod.Pickup,
            stores,
            selectedCity,
            selectedStore);

        CarPickupData = new ReceivingMethodItemViewModel(
            _ecomContext,
            ReceivingMethod.CarPickup,
            stores,
            selectedCity,
            selectedStore);

        // The order matters. Reselecting the previous method first means a preselected
        // RegionDefault, or an unlisted value, keeps that earlier choice on the new models. A
        // concrete preselected method overrides it.
        SetReceivingMethod(previousMethod);
        SetReceivingMethod(preselectedReceivingMethod);

        return Result.Success<Unit, DomainError>(Unit.Default);
    }

    /// <summary>
    /// The same city position goes to every model, so switching receiving method afterwards keeps
    /// the chosen city.
    /// </summary>
    public void SetCity(int position)
    {
        ExpressDeliveryData.OnCitySelected(position);
        DeliveryData.OnCitySelected(position);
        PickupData.OnCitySelected(position);
        CarPickupData.OnCitySelected(position);
    }

    public void SetReceivingMethod(ReceivingMethod receivingMethod)
    {
        // RegionDefault keeps the current model and falls back to pickup only when nothing is
        // selected. Any value not listed leaves the selection unchanged.
        SelectedReceivingMethod = receivingMethod switch
        {
            ReceivingMethod.ExpressDelivery => ExpressDeliveryData,
            ReceivingMethod.Delivery => DeliveryData,
            ReceivingMethod.Pickup => PickupData,
            ReceivingMethod.CarPickup => CarPickupData,
            ReceivingMethod.RegionDefault => SelectedReceivingMethod ?? PickupData,
            _ => SelectedReceivingMethod
        };
    }

    /// <summary>
    /// Every model receives the same store, mirroring SetCity.
    /// </summary>
    public void SetStore(StoreItemViewModel selectedStore)
    {
        ExpressDeliveryData.SelectStore(selectedStore);
        DeliveryData.SelectStore(selectedStore);
        PickupData.SelectStore(selectedStore);
        CarPickupData.SelectStore(selectedStore);
    }
}
