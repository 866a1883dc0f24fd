/*
 * Presents a compact summary of one store from a FullStoreListModel: name, address, schedule,
 * coordinates and a distance label computed once in the constructor. Two user actions are pushed
 * into subjects and exposed as observables that pass through the project's Debounce extension.
 * OpenStoreDetails emits a parameter carrying the store Id, and BuildRoute emits a Location built
 * from the store's latitude and longitude. The visibility flags depend on whether the schedule and
 * distance strings are empty.
 */
using System.Globalization;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Stores.Models;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Profile.Stores;

public partial class StoreDetailsMiniViewModel : ScreenViewModel
{
    private readonly FullStoreListModel _store;
    private readonly Subject<Location> _buildRouteCommand = new();
    private readonly Subject<StoreDetailsViewModel.Parameter> _openStoreDetails = new();

    public StoreDetailsMiniViewModel(Parameter parameter)
    {
        _store = parameter.FullStoreListModel;
        // Must run after _store is assigned, since GetDistanceText reads _store.Distance; it is
        // computed only here, so later changes to the model's distance are not reflected.
        DistanceText = GetDistanceText();
    }
        
    public string MoreButtonText => "Подробнее о магазине";

    public string ExternalAppChooseText => "Открыть с помощью приложения";

    public string BuildRouteText => "Построить\nмаршрут";
    
    public string CloseButtonText => "Свернуть";
     
    public int Id => _store.Id;
        
    public string NameText => _store.Name;
        
    public string AddressText => _store.Address;

    public string ScheduleText => _store.Schedule;
    
    public double Latitude => _store.Latitude;
    
    public double Longitude => _store.Longitude;

    public bool IsScheduleExist => !string.IsNullOrEmpty(ScheduleText);

    public bool IsDistanceExist => !string.IsNullOrEmpty(DistanceText);
        
    public string DistanceText { get; }

    /// <summary>
    /// Debounce is applied anew on every read of this property, over the same underlying subject.
    /// </summary>
    public IObservable<Location> BuildRouteCommand => _buildRouteCommand.Debounce();
   
    public IObservable<StoreDetailsViewModel.Parameter> OnNavigateStoreDetails => _openStoreDetails.Debounce();

    public void OpenStoreDetails()
    {
       _openStoreDetails.OnNext(new StoreDetailsViewModel.Parameter(Id));   
    }
    
    public void BuildRoute()
    {
        _buildRouteCommand.OnNext(new Location(_store.Latitude, _store.Longitude));   
    }

    /// <summary>
    /// Empty while no distance from the user is known (zero, or the largest value for stores
    /// without coordinates); beyond 5 km a fixed label, otherwise kilometres with two decimals.
    /// </summary>
    private string GetDistanceText()
    {
        var distance = _store.Distance;
        if (distance <= 0 || distance == double.MaxValue)
            return string.Empty;

        // Exactly 5 is not greater than 5, so it falls through and prints as "5.00 км".
        if (distance > 5)
            return "более 5 км";

        // Example: 3.456 rounds to "3.46 км"; the invariant culture keeps a dot as the separator
        // whatever the device locale.
        return distance.ToString("0.00", CultureInfo.InvariantCulture) + " км";
    }
    
    public class Parameter
    {
        public Parameter(FullStoreListModel fullStoreListModel)
        {
            FullStoreListModel = fullStoreListModel;
        }

        public FullStoreListModel FullStoreListModel { get; }
    }
}
