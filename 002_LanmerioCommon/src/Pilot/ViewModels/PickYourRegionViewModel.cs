/*
 * Lets the user choose their region before entering the app. Start requests location permission,
 * logs whether access was granted and then fetches the city list and the geolocated address
 * concurrently. It preselects the city whose FiasId matches the address region. The user can
 * override this through a RegionsListViewModel, which reports back via OnResult. OnNext stores the
 * chosen city in the pilot manager. A loyalty city completes the pilot flow and continues the
 * regular app. Any other city emits NextCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Pilot.Managers;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Pilot.ViewModels;

public class PickYourRegionViewModel : ScreenViewModel
{
    private readonly IStoreService         _storeService;
    private readonly IPilotManager         _pilotManager;
    private readonly GeolocateAddressUseCase _geolocateAddressUseCase;
    private readonly ILocationPermissionManager  _locationPermissionUseCase;

    /// <summary>
    /// Holds the FiasId of the current choice and is null until SetSelectedRegion runs. OnNext
    /// matches against it, and the list screen pre-ticks from it.
    /// </summary>
    private  string? _seletedRegionId;
    /// <summary>
    /// This is created only when the city list loads successfully. Until then NavigateToRegions
    /// does nothing.
    /// </summary>
    private   RegionsListViewModel? _regionsViewModel;
    private   IEnumerable<City> _regions = new List<City>();
    private readonly Subject<Unit>   _proceedRegularAppFlow       = new();
    private Subject<RegionsListViewModel>   _onNavigateRegionsCommand = new();
    private Subject<Unit>   _onNext         = new();

    public PickYourRegionViewModel(IStoreService storeService, IPilotManager pilotManager, GeolocateAddressUseCase geolocateAddressUseCase, ILocationPermissionManager locationPermissionUseCase)
    {
        _geolocateAddressUseCase = geolocateAddressUseCase;
        _storeService                  = storeService;
        _pilotManager = pilotManager;
        _locationPermissionUseCase = locationPermissionUseCase;
    }

    private VisualState _state = VisualState.Default;

    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value)
            {
                return;
            }

            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    public string Title => "Укажите ваш регион";

    private AttributedText _subtitle = new("Укажите, пожалуйста, ваш регион:");

    public AttributedText Subtitle
    {
        get => _subtitle;
        private set
        {
            if (Equals(_subtitle, value))
                return;
            _subtitle = value;
            RaisePropertyChanged(nameof(Subtitle));
        }
    }

    public string RegionTitle => "Укажите регион";

    public string NextButtonTitle => "Далее";

    private bool _nextStepEnabled;

    public bool NextStepEnabled
    {
        get => _nextStepEnabled;
        set
        {
            if (_nextStepEnabled == value)
            {
                return;
            }

            _nextStepEnabled = value;
            RaisePropertyChanged(nameof(NextStepEnabled));
        }
    }

    private string _selectedRegionName = string.Empty;

    public string SelectedRegionName
    {
        get => _selectedRegionName;
        private set
        {
            if (string.Equals(_selectedRegionName, value, StringComparison.Ordinal))
            {
                return;
            }

            _selectedRegionName = value;
            RaisePropertyChanged(nameof(SelectedRegionName));
        }
    }

    public void NavigateToRegions()
    {
        if (_regionsViewModel == null)
            return;

        // The list is rebuilt on each navigation, so it always opens with the current choice
        // ticked. With no choice yet, the empty id is passed.
        _regionsViewModel.LoadRegions(_seletedRegionId ?? string.Empty);
        _onNavigateRegionsCommand.OnNext(_regionsViewModel);
    }

    protected override string ScreenName => "entry_enter_your_region";

    public IObservable<RegionsListViewModel> NavigateRegionCommand => _onNavigateRegionsCommand.Debounce();

    public IObservable<Unit> ProceedRegularAppFlowCommand => _proceedRegularAppFlow.Debounce();

    public IObservable<Unit> NextCommand => _onNext.Debounce();

    /// <summary>
    /// Only a selection enables this. Both selection paths take the FiasId from entries built from
    /// _regions, so First finds the loaded City, with its real IsInLoyalty flag.
    /// </summary>
    public void OnNext()
    {
        if (NextStepEnabled)
        {
            _pilotManager.SelectedRegion = _regions.First(region => region.FiasId == _seletedRegionId);
            // The getter reads the value back from preferences, so the branch checks the city just
            // stored there.
            if (_pilotManager.SelectedRegion.IsInLoyalty)
            {
                // The pilot flow is completed before the regular-flow signal, so an awaiting
                // ShowPilotFlowAsync is released as navigation starts.
                _pilotManager.SetResultForPilotFlow();
                _proceedRegularAppFlow.OnNext(Unit.Default);
                return;
            }
            _onNext.OnNext(Unit.Default);
        }
    }

    public override async Task Start()
    {
        await base.Start();
        // InProgress covers the permission prompt and both loads. It is reset to Default only
        // after WhenAll finishes.
        State = VisualState.InProgress;
        
        // Permission is requested and logged before geolocation starts, so the address lookup runs
        // with whatever access the user granted.
        await _locationPermissionUseCase.RequestBackgroundPermission();
        await TrackLocationPermission();
        
        // Both tasks start before either is awaited, so the two requests overlap. After WhenAll,
        // reading .Result does not block.
        var regionsTask = _storeService.Cities();
        var addressLocationTask  = _geolocateAddressUseCase.Execute();

        await Task.WhenAll(regionsTask, addressLocationTask);
        State = VisualState.Default;

        Result<IEnumerable<City>, DomainError> regionsResult = regionsTask.Result;

        Result<DeliveryAddress, DomainError> addressLocationResult = addressLocationTask.Result;

        // On failure _regions stays an empty list and _regionsViewModel stays null. Geolocation
        // then finds no match and the Next button stays disabled.
        if (regionsResult.IsSuccess)
        {
            _regions = regionsResult.Value;
            _regionsViewModel = new RegionsListViewModel(_regions, OnResult);
        }

        if (addressLocationResult.IsSuccess)
        {
            DeliveryAddress _addressLocation = addressLocationResult.Value;

            // A FiasId string is compared with Guid.ToString(), which uses lowercase hyphenated
            // form. A FiasId in any other casing or format never matches, and the generic subtitle
            // remains.
            City? address = _regions.FirstOrDefault(r => r.FiasId == _addressLocation.RegionGuid.ToString());
            if (address == null)
                return;

            // TrimEnd removes any trailing dots from the name, so a name ending in "." loses it
            // before being placed in the sentence.
            Subtitle = new AttributedText("Мы определили ваш регион как {0}. Проверьте, пожалуйста, так ли это?", address.Name.TrimEnd('.'));

            SetSelectedRegion(address);
        }
    }

    /// <summary>
    /// This is the callback passed to the list screen. A null Region, meaning nothing was ticked,
    /// leaves the current choice and subtitle untouched.
    /// </summary>
    private void OnResult(RegionsListViewModel.Result result)
    {
        if (result.Region != null)
        {
            Subtitle = new AttributedText("Укажите, пожалуйста, ваш регион:");

            // The City built here only supplies name and FiasId for SetSelectedRegion. OnNext
            // looks the stored city up again in _regions, so these constant flags never reach the
            // pilot manager.
            SetSelectedRegion(new City(result.Region.Id, result.Region.FiasId, result.Region.Name, false, new List<string>(), false));
        }
    }

    private void SetSelectedRegion(City region)
    {
        SelectedRegionName = region.Name;
        _seletedRegionId = region.FiasId;
        NextStepEnabled    = true;
    }
    
    private async Task TrackLocationPermission()
    {
        // The check is for when-in-use location, not background. Granted logs the allowed event,
        // and every other status logs the cancelled one.
        var permissionStatus = await PermissionExtensions.CheckAsyncSafe<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>();
        string btnName = permissionStatus == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted
            ? "entry_geo_access_allowed"
            : "entry_geo_access_cancelled";

        AppAnalytics.Firebase.ButtonClick(btnName, ScreenName);
    }
}
