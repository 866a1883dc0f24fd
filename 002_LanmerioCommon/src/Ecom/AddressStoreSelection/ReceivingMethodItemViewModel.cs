/*
 * Holds the city and store chosen for one receiving method, built from stores grouped by city.
 * Every store list is rebuilt on each read from _cityStoreGroups and SelectedCity. It keeps only
 * stores that support this receiving method and wraps each in a StoreItemViewModel whose flag
 * marks the selected store, or the city's default store when none is selected. IsSaveButtonEnabled
 * compares the current choice with IEcomContext and enables saving only when something differs.
 */
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels.Abstract;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Ecom.AddressStoreSelection;

public class ReceivingMethodItemViewModel
{
    private readonly IEcomContext _ecomContext;
    private readonly IEnumerable<IGrouping<City, Store>> _cityStoreGroups;
    public readonly ReceivingMethod ReceivingMethod;

    public ReceivingMethodItemViewModel(
        IEcomContext ecomContext,
        ReceivingMethod receivingMethod,
        IEnumerable<IGrouping<City, Store>> cityStoreGroups,
        City preselectedCity,
        Store preselectedStore)
    {
        _ecomContext = ecomContext;
        ReceivingMethod = receivingMethod;

        _cityStoreGroups = cityStoreGroups;
        SelectedCity = preselectedCity;
        // The preselected store is wrapped as selected even if it does not offer this receiving
        // method, so SelectedStore starts non-null.
        SelectedStore = new StoreItemViewModel(preselectedStore, true);
    }

    public City SelectedCity { get; private set; }
    public StoreItemViewModel? SelectedStore { get; private set; }
    /// <summary>
    /// Prefers the store flagged as default in the city, then the first eligible store. It is null
    /// when no store in the city offers this method.
    /// </summary>
    public StoreItemViewModel? DefaultStore => StoresOfSelectedCityWithCurrentReceivingMethod.FirstOrDefault(x => x.Store.IsDefaultInCity) ?? StoresOfSelectedCityWithCurrentReceivingMethod.FirstOrDefault();
    /// <summary>
    /// Cities are matched by EcomId here, while AllStoresOfSelectedCity matches groups by FiasId.
    /// </summary>
    public int SelectedCityPosition => AllCities.IndexOf(AllCities.FirstOrDefault(x => x.EcomId == SelectedCity?.EcomId));
    /// <summary>
    /// Builds a new list in group order on every access.
    /// </summary>
    public IReadOnlyList<City> AllCities => _cityStoreGroups.Select(g => g.Key).ToList();
    public IReadOnlyList<Store> AllStoresOfSelectedCity => _cityStoreGroups.FirstOrDefault(g => g.Key.FiasId == SelectedCity?.FiasId)?.ToList() ?? new List<Store>();

    /// <summary>
    /// Each read creates new item view models. A store chosen by SelectStore is marked by Id;
    /// otherwise the city default is marked.
    /// </summary>
    public IReadOnlyList<StoreItemViewModel> StoresOfSelectedCityWithCurrentReceivingMethod =>
        AllStoresOfSelectedCity
            .Where(StoreHasSelectedReceivingMethod)
            .Select(store => new StoreItemViewModel(
                store,
                SelectedStore != null
                    ? store.Id == SelectedStore.Store.Id
                    : store.IsDefaultInCity))
            .ToList();

    /// <summary>
    /// For delivery, saving needs a non-blank address and a store. It is then enabled if the
    /// method, the store or the address text differs from the context; a missing saved address
    /// counts as an empty string. For example, the same method and store with an unchanged address
    /// line gives false.
    /// </summary>
    public bool IsSaveButtonEnabled(ReceivingMethod deliveryMethod, string address)
    {
        if (ReceivingMethod.IsDelivery())
        {
            if (string.IsNullOrWhiteSpace(address) || SelectedStore == null)
            {
                return false;
            }

            if (deliveryMethod != _ecomContext.ReceivingMethod)
            {
                return true;
            }

            if (SelectedStore.Store.Id != _ecomContext.ActiveStore.Id)
            {
                return true;
            }

            return !address.Equals(_ecomContext.DeliveryAddress?.AddressLine ?? string.Empty);
        }
        else
        {
            // The double negation is true when the filtered store list is null or empty, so saving
            // is disabled when no store in the city offers this method.
            if (SelectedStore == null || (!StoresOfSelectedCityWithCurrentReceivingMethod.IsNullOrEmpty() == false))
            {
                return false;
            }

            if (ReceivingMethod == _ecomContext.ReceivingMethod && SelectedStore.Store.Id == _ecomContext.ActiveStore.Id)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// SelectedStore is not reset here, so it can still refer to a store from the previous city.
    /// </summary>
    public void OnCitySelected(int position) => SelectedCity = AllCities[position];

    /// <summary>
    /// Any receiving method outside these four throws, and so does every read of the store lists.
    /// </summary>
    private bool StoreHasSelectedReceivingMethod(Store store) => ReceivingMethod switch
    {
        ReceivingMethod.ExpressDelivery => store.HasExpressDelivery,
        ReceivingMethod.Delivery => store.HasDelivery,
        ReceivingMethod.Pickup => store.HasStorePickUp,
        ReceivingMethod.CarPickup => store.HasCarPickup,
        _ => throw new ArgumentOutOfRangeException(nameof(ReceivingMethod))
    };

    /// <summary>
    /// The store is cleared first. Delivery accepts any value, including null. Other methods keep
    /// the store only if its Id is among the current city's eligible stores; otherwise
    /// SelectedStore stays null.
    /// </summary>
    public void SelectStore(StoreItemViewModel? selectedStore)
    {
        SelectedStore = null;

        if (ReceivingMethod.IsDelivery())
        {
            SelectedStore = selectedStore;

            return;
        }

        if (StoresOfSelectedCityWithCurrentReceivingMethod.Any(x => x.Store.Id == selectedStore?.Store.Id))
        {
            SelectedStore = selectedStore;
        }
    }
}
