/*
 * Wraps one store list entry for display, exposing its fields and a distance label. The label is
 * built once in the constructor from the entry's Distance. BuildRoute sends the store's
 * coordinates through an observable for the view to handle.
 */
using System.Globalization;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Stores.Models;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Profile.Stores;

public partial class StoresItemViewModel : BaseItemViewModel
{
    private readonly FullStoreListModel _store;
    private string _distanceText;
    private readonly Subject<Location> _buildRouteCommand = new();

    public StoresItemViewModel(FullStoreListModel store)
    {
        _store = store;
        // Computed only here, so a later change to the store's Distance does not update the label.
        DistanceText = GetDistanceText();
    }

    public FullStoreListModel FullStoreListModel => _store;

    public string BuildRouteText => "Построить\nмаршрут";

    public string ExternalAppChooseText => "Открыть с помощью приложения";

    public int Id => _store.Id;

    public string NameText => _store.Name;

    public string AddressText => _store.Address;

    public string ScheduleText => _store.Schedule;

    public double Latitude => _store.Latitude;

    public double Longitude => _store.Longitude;

    public string DistanceText
    {
        get => _distanceText;
        private set
        {
            if (string.Equals(_distanceText, value))
            {
                return;
            }

            _distanceText = value;
            // IsDistanceExist is derived from DistanceText, so its change is announced as well.
            RaisePropertyChanged(nameof(IsDistanceExist));
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// A null or empty schedule hides the schedule line.
    /// </summary>
    public bool IsScheduleExist => !string.IsNullOrEmpty(ScheduleText);

    public IObservable<Location> BuildRouteCommand => _buildRouteCommand.Debounce();

    public bool IsDistanceExist => !string.IsNullOrEmpty(DistanceText);

    public void BuildRoute()
    {
        // A new Location is made from the store's latitude and longitude on each call.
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

        if (distance > 5)
            return "более 5 км";

        // For example, 3.456 gives "3.46 км" and exactly 5 gives "5.00 км", because only values
        // above 5 use the fixed label. The invariant culture keeps a dot as the decimal separator.
        return distance.ToString("0.00", CultureInfo.InvariantCulture) + " км";
    }
}
