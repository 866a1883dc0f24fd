/*
 * View model for the nearby-stores screen, which shows the stores as a list or on a map. `Start`
 * first wires the retry subject to `LoadStores` and then runs the first load directly.
 * `LoadStores` refreshes the service and region caches and resolves the user's position. It
 * fetches stores for that position, applies the shared filter service's filter, fills `Stores`,
 * pushes a map centre and sets `State`. Navigation, filter opening, map updates and mini-store
 * popups reach the view through debounced subjects. The filter screen's view model is created
 * once, and a saved filter result triggers a reload through the same retry subject that `Retry`
 * uses.
 */
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Common.Location;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.Navigation.Attributes;
using Lanmerio.Common.Profile.Stores.Enums;
using Lanmerio.Common.Profile.Stores.Models;
using Lanmerio.Common.Profile.Stores.Repositories;
using Lanmerio.Common.Profile.Stores.Services;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Devices.Sensors;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace Lanmerio.Common.Profile.Stores
{
    [RegisterSingleton]
    public class StoresViewModel : ScreenViewModel
    {
        /// <summary>
        /// Output subjects for the view; each one is exposed only through a `Debounce(300)` wrapper
        /// further down.
        /// </summary>
        private readonly Subject<StoreDetailsViewModel.Parameter> _navigateNext = new();
        private readonly Subject<StoresFilterViewModel> _openFilterNext = new();
        private readonly Subject<Location> _mapUpdate = new();
        private readonly Subject<StoreDetailsMiniViewModel.Parameter> _openMiniStore = new();
        /// <summary>
        /// Single reload trigger for both `Retry` and saved filter results; `Start` connects it to
        /// `LoadStores` through `PerformSamplingTask`.
        /// </summary>
        private readonly Subject<Unit> _retrySubject = new();

        public ObservableRangeCollection<StoresItemViewModel> Stores { get; } = new();

        private readonly DefaultErrorTranslator _defaultErrorTranslator;
        private readonly IStoreRepository _storeRepository;
        private readonly ILogService _logService;
        private readonly IFullStoreFilterService _fullStoreFilterService;
        private readonly ILocationService _locationService;
        private readonly IRegionRepository _regionRepository;
        private readonly IStoreServiceRepository _storeServiceRepository;
        private readonly IAdminContext _adminContext;
        private readonly StoresFilterViewModel _storesFilterViewModel;
        /// <summary>
        /// Acts as a one-second lock for `OpenMiniStore`: while it exists and is not cancelled, new
        /// pin taps are ignored.
        /// </summary>
        private CancellationTokenSource _pinCancellationToken;
        private string _errorMessage = string.Empty;
        private string _errorHint = string.Empty;
        private VisualState _state = VisualState.Default;
        private float _mapZoom = 13;
        private Location _geoPosition;
        private float _azimuth;
        private float _tilt;
        private bool _isLocationGetted;
        private StoresContentState _contentState;

        public StoresViewModel(
            DefaultErrorTranslator defaultErrorTranslator,
            IStoreRepository storeRepository,
            ILogService logService,
            IFullStoreFilterService fullStoreFilterService,
            ILocationService locationService,
            IRegionRepository regionRepository,
            IStoreServiceRepository storeServiceRepository,
            IAdminContext adminContext)
        {
            _defaultErrorTranslator = defaultErrorTranslator;
            _storeRepository = storeRepository;
            _logService = logService;
            _fullStoreFilterService = fullStoreFilterService;
            _locationService = locationService;
            _regionRepository = regionRepository;
            _storeServiceRepository = storeServiceRepository;
            _adminContext = adminContext;
            // Starting position until the first `LoadStores` replaces it.
            _geoPosition = locationService.GetMoscowLocation();

            _storesFilterViewModel = new StoresFilterViewModel(fullStoreFilterService, regionRepository, storeServiceRepository);

            // Registers `OnResult` so results from the filter screen come back to this view model.
            _storesFilterViewModel.Setup(OnResult);
        }

        /// <summary>
        /// Empty string when the app config or its maps model is missing.
        /// </summary>
        public string YandexMapKey => _adminContext.AppConfig?.YandexMapsModel?.ApiKey ?? "";
        public string Title => "Магазины рядом";
        public string ErrorButtonText => "Повторить";
        public string EmptyTitleText => "Ничего не найдено.";
        public string EmptyHintText => "Попробуйте смягчить условия фильтра.";
        public string ListButtonText => "Список";
        public string MapButtonText => "Карта";
        public string SearchQueryHint => "Найти магазин";

        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                // Raises `PropertyChanged` only on a real change, compared ordinally; the other
                // setters below follow the same pattern.
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal)) return;
                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public string ErrorHint
        {
            get => _errorHint;
            private set
            {
                if (string.Equals(_errorHint, value, StringComparison.Ordinal)) return;
                _errorHint = value;
                RaisePropertyChanged(nameof(ErrorHint));
            }
        }

        public bool IsLocationGetted
        {
            get => _isLocationGetted;
            private set
            {
                if (_isLocationGetted == value) return;
                _isLocationGetted = value;
                RaisePropertyChanged(nameof(IsLocationGetted));
            }
        }

        public StoresContentState ContentState
        {
            get => _contentState;
            private set
            {
                if (_contentState == value) return;
                _contentState = value;
                RaisePropertyChanged(nameof(ContentState));
            }
        }

        public VisualState State
        {
            get => _state;
            private set
            {
                if (_state == value) return;
                _state = value;
                // `IsFilterButtonActive` is derived from `State`, so it is raised here too;
                // otherwise the bound button would keep its old enabled state.
                RaisePropertyChanged(nameof(IsFilterButtonActive));
                RaisePropertyChanged(nameof(State));
            }
        }

        public float MapZoom
        {
            get => _mapZoom;
            private set
            {
                if (_mapZoom == value) return;
                _mapZoom = value;
                RaisePropertyChanged(nameof(MapZoom));
            }
        }

        public float Azimuth
        {
            get => _azimuth;
            private set
            {
                if (_azimuth == value) return;
                _azimuth = value;
                RaisePropertyChanged(nameof(Azimuth));
            }
        }

        public float Tilt
        {
            get => _tilt;
            private set
            {
                if (_tilt == value) return;
                _tilt = value;
                RaisePropertyChanged(nameof(Tilt));
            }
        }

        /// <summary>
        /// Uses non-short-circuit `&amp;`, so both sides are evaluated. The button is active only
        /// in `Default` or `Empty`; for example, `InProgress` gives false for the first operand and
        /// disables it.
        /// </summary>
        public bool IsFilterButtonActive => State != VisualState.Error 
                                            & State != VisualState.InProgress;

        public IObservable<StoreDetailsViewModel.Parameter> NavigateNextCommand => _navigateNext.Debounce(300);
        public IObservable<StoresFilterViewModel> OpenFilterCommand => _openFilterNext.Debounce(300);
        public IObservable<Location> OnMapUpdate => _mapUpdate.Debounce(300);
        public IObservable<StoreDetailsMiniViewModel.Parameter> OnOpenMiniStore => _openMiniStore.Debounce(300);
        public IObservable<bool> OnChangeFilterIcon => _fullStoreFilterService.OnChangeFilterIcon;

        public override async Task Start()
        {
            // The subscription is disposed with `CloseDisposable` and is set up before the first
            // load, so a retry or saved filter can trigger loads once the screen starts.
            _retrySubject
                .PerformSamplingTask(LoadStores)
                .Subscribe()
                .AddTo(CloseDisposable);

            await base.Start();
            // The first load is awaited directly rather than sent through the retry subject.
            await LoadStores();
        }

        private async Task LoadStores()
        {
            // Entering `InProgress` also disables the filter button until the load ends.
            State = VisualState.InProgress;
            // Both caches are refreshed in parallel and awaited before the position lookup and the
            // store fetch.
            await Task.WhenAll(
                _storeServiceRepository.UpdateCacheOrNothingAsync(),
                _regionRepository.UpdateCacheOrNothingAsync());
            // A null position falls back to the default position. `IsLocationGetted` is only ever
            // set to true here, so once set it stays true across reloads.
            _geoPosition = await _locationService.GetGeoPosition();
            if (_geoPosition == null) 
                _geoPosition = _locationService.GetDefaultPosition();
            else
                IsLocationGetted = true;
            
            // Cleared before the fetch, so on failure or an empty result the list stays empty.
            Stores.Clear();

            var result = await _storeRepository.FromCacheOrApiByGeoAsync(_geoPosition);

            if (result.IsFailure)
            {
                State = VisualState.Error;
                (ErrorMessage, ErrorHint) = _defaultErrorTranslator.Translate(result.Error);
                return;
            }

            // Empty here means the repository returned no stores at all; a filter that removes
            // every store is turned into Empty after filtering.
            if (!result.Value.Any())
            {
                State = VisualState.Empty;
                return;
            }

            // Without a saved filter, `SetDefault` resets the region on both filter models and
            // pushes false to the icon stream before filtering.
            if (!_fullStoreFilterService.Filter.IsSaved)
                _fullStoreFilterService.SetDefault();

            var stores = _storeRepository.FilterStores(
                result.Value,
                null,
                _fullStoreFilterService.Filter);
            Stores.AddRange(stores.Select(c => new StoresItemViewModel(c)));

            // With a saved filter and at least one match, the map centres on the first listed
            // store; otherwise it centres on the user's position. For example, a saved filter with
            // zero matches centres on `_geoPosition` and ends in `Empty`.
            if (_fullStoreFilterService.Filter.IsSaved && Stores.Any())
            {
                var firstStore = Stores.First();
                _mapUpdate.OnNext(new Location(firstStore.Latitude, firstStore.Longitude));
            }
            else
            {
                _mapUpdate.OnNext(_geoPosition);
            }

            State = Stores.Any() ? VisualState.Default : VisualState.Empty;
        }

        public async Task OpenMiniStore(int userData)
        {
            // Taps within a second of the previous popup are dropped. On the first call the token
            // is null, so the popup opens. A tap at 0.5 s is ignored, and after the `Cancel` at 1
            // s taps work again.
            if (_pinCancellationToken != null 
                && !_pinCancellationToken.IsCancellationRequested)
                return;
            
            // `userData` must be the Id of an item currently in `Stores`; otherwise `First`
            // throws.
            var store = Stores.First(c => c.Id == userData)
                .FullStoreListModel;
            _openMiniStore.OnNext(new StoreDetailsMiniViewModel.Parameter(store));
            _pinCancellationToken = new CancellationTokenSource();
            await Task.Delay(1000);
            _pinCancellationToken.Cancel();
        }
        
        public void NavigateToDetails(StoresItemViewModel itemViewModel)
        {
            _logService.LogInfo("OrderViewModel", "Запрошен переход на экран заказа", LogType.UserAction, SystemType.MobileApp);
            _navigateNext.OnNext(new StoreDetailsViewModel.Parameter(itemViewModel.Id));
        }

        public void OpenFilter()
        {
            // The same filter view model instance is sent every time, so its state carries over
            // between openings.
            _openFilterNext.OnNext(_storesFilterViewModel);
        }

        public void RestoreFilterIcon()
        {
            // Re-sends the icon state based on whether the applied filter is saved.
            _fullStoreFilterService.SetCurrentIcon();
        }

        public enum VisualState
        {
            InProgress,
            Default,
            Empty,
            Error,
        }

        public void TabListClick()
        {
            ContentState = StoresContentState.List;
        }

        public void TabMapClick()
        {
            ContentState = StoresContentState.Map;
        }

        private void OnResult(StoresFilterViewModel.Result result)
        {
            // Only saved results reload the stores; other results change nothing here.
            if (result.IsFilterSaved)
                _retrySubject.OnNext(Unit.Default);
        }

        public void Retry()
        {
            // Goes through the retry subject, so manual retries pass through the same
            // `PerformSamplingTask` pipeline as filter reloads.
            _retrySubject.OnNext(Unit.Default);
        }
    }
}
