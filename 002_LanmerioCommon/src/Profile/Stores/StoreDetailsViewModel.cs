/*
 * Screen model for one store's details, fed by a store id passed in Parameter. Start first gets
 * the device position, then LoadStore fetches the store from cache or API and moves State through
 * InProgress to Error or Default. A successful load copies the store into bindable texts, works
 * out the distance and builds one item view model per service. User actions push values into
 * private subjects that the view reads through the debounced command observables, while calls go
 * straight to the navigation service.
 */
using System.Globalization;
using System.Reactive.Subjects;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Common.Location;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.Profile.Stores.Models;
using Lanmerio.Common.Profile.Stores.Repositories;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Profile.Stores;

public class StoreDetailsViewModel : ScreenViewModel
{
 public const int DescriptionMaxLenght = 165;
 private readonly Parameter _parameter;
 private readonly IStoreRepository _storeRepository;
 private readonly DefaultErrorTranslator _defaultErrorTranslator;
 private readonly ILocationService _locationService;
 private readonly INavigationService _navigationService;

 /// <summary>
 /// The three subjects receive values only from the public action methods below; outside code sees
 /// them through the Debounce-wrapped observables.
 /// </summary>
 private readonly Subject<StoreDetailsServicesViewModel.Parameter> _navigatePopupServices = new();
 private readonly Subject<Location> _buildRouteCommand = new();
 private readonly Subject<PublicTransportViewModel.Parameter> _navigateToPublicTransportCommand = new();
 private readonly IAdminContext _adminContext;
 /// <summary>
 /// Builds one service item from a store service and the screen's disposable collection, which
 /// LoadStore passes as CloseDisposable.
 /// </summary>
 private readonly Func<FullStoreServiceModel, ICollection<IDisposable>, StoreDetailsServicesItemViewModel> _viewModelFactory;
 /// <summary>
 /// Starts as an empty model, so the getters and actions that read _store have a non-null object
 /// before the first successful load.
 /// </summary>
 private FullStoreModel _store = new();
 /// <summary>
 /// Set only in Start; while it is null, IsLocationGetted becomes false and no distance is shown.
 /// </summary>
 private Location _currentGeoPosition;
 private VisualState _state = VisualState.Default;

 private string _nameText = string.Empty;
 private string _storeTypeText = string.Empty;
 private string _distanceText = string.Empty;
 private string _addressText = string.Empty;
 private string _scheduleText = string.Empty;
 private string _servicesLabel = string.Empty;
 private string _descriptionText = string.Empty;
 private float _mapZoom = 11;
 private float _azimuth;
 private float _tilt;
 private string _errorMessage = string.Empty;
 private string _errorHint = string.Empty;
 private bool _isLocationGetted = false;
 private Location _storeLocation;

 public StoreDetailsViewModel(Parameter parameter, IStoreRepository storeRepository, DefaultErrorTranslator defaultErrorTranslator, ILocationService locationService, Func<FullStoreServiceModel, ICollection<IDisposable>, StoreDetailsServicesItemViewModel> viewModelFactory, INavigationService navigationService, IAdminContext adminContext)
 {
  _parameter = parameter;
  _storeRepository = storeRepository;
  _defaultErrorTranslator = defaultErrorTranslator;
  _locationService = locationService;
  _viewModelFactory = viewModelFactory;
  _navigationService = navigationService;
  _adminContext = adminContext;
 }

 /// <summary>
 /// Falls back to an empty string when the admin config or its maps model is missing.
 /// </summary>
 public string YandexMapKey => _adminContext.AppConfig?.YandexMapsModel?.ApiKey ?? string.Empty;

 public VisualState State
 {
  get => _state;
  private set
  {
   if (_state == value) return;

   _state = value;
   RaisePropertyChanged();
  }
 }

 /// <summary>
 /// These two have no backing field or setter, so SetProperties raises their change notices by hand
 /// after _store is replaced.
 /// </summary>
 public bool IsPublicTransportExist => !string.IsNullOrEmpty(_store?.PublicTransport);
 public bool IsScheduleExist => !string.IsNullOrEmpty(_store?.Schedule);

 public string AddressLabel => "Адрес";
 public string BuildRouteLabel => "Построить маршрут";

 public string ExternalAppChooseText => "Открыть с помощью приложения";

 public string PublicTransportLabel => "Общественный транспорт";

 public string ScheduleLabel => "Часы работы";
 public string AllServicesLabel => "Все";
 public string DescriptionLabel => "Описание";
 public string DescriptionMoreText => "Еще";
 public string ContactsLabel => "Связаться с нами";
 public string CallLabel => "Позвонить";
 public string WriteLabel => "Написать";
 
 public string ErrorButtonText => "Обновить";

 public string NameText
 {
  get => _nameText;
  private set
  {
   if (string.Equals(_nameText, value)) return;

   _nameText = value;
   RaisePropertyChanged();
  }
 }

 public string StoreTypeText
 {
  get => _storeTypeText;
  private set
  {
   if (string.Equals(_storeTypeText, value)) return;

   _storeTypeText = value;
   RaisePropertyChanged();
  }
 }

 public string DistanceText
 {
  get => _distanceText;
  private set
  {
   if (string.Equals(_distanceText, value)) return;

   _distanceText = value;
   RaisePropertyChanged();
  }
 }

 public string AddressText
 {
  get => _addressText;
  private set
  {
   if (string.Equals(_addressText, value)) return;

   _addressText = value;
   RaisePropertyChanged();
  }
 }
 
 public string ScheduleText
 {
  get => _scheduleText;
  private set
  {
   if (string.Equals(_scheduleText, value)) return;

   _scheduleText = value;
   RaisePropertyChanged();
  }
 }

 public string ServicesLabel
 {
  get => _servicesLabel;
  private set
  {
   if (string.Equals(_servicesLabel, value)) return;

   _servicesLabel = value;
   RaisePropertyChanged();
  }
 }

 public string DescriptionText
 {
  get => _descriptionText;
  private set
  {
   if (string.Equals(_descriptionText, value)) return;

   _descriptionText = value;
   RaisePropertyChanged();
  }
 }

 public float MapZoom
 {
  get => _mapZoom;
  private set
  {
   if (_mapZoom == value) return;

   _mapZoom = value;
   RaisePropertyChanged();
  }
 }

 public float Azimuth
 {
  get => _azimuth;
  private set
  {
   if (_azimuth == value) return;

   _azimuth = value;
   RaisePropertyChanged();
  }
 }

 public float Tilt
 {
  get => _tilt;
  private set
  {
   if (_tilt == value) return;

   _tilt = value;
   RaisePropertyChanged();
  }
 }
 
 public string ErrorMessage
 {
  get => _errorMessage;
  private set
  {
   if (string.Equals(_errorMessage, value)) return;

   _errorMessage = value;
   RaisePropertyChanged();
  }
 }

 public string ErrorHint
 {
  get => _errorHint;
  private set
  {
   if (string.Equals(_errorHint, value)) return;

   _errorHint = value;
   RaisePropertyChanged();
  }
 }
 
 public bool IsLocationGetted
 {
  get => _isLocationGetted;
  private set
  {
   if (_isLocationGetted == value) return;

   _isLocationGetted = value;
   RaisePropertyChanged();
  }
 }
 
 public Location StoreLocation
 {
  get => _storeLocation;
  private set
  {
   if (_storeLocation == value) return;

   _storeLocation = value;
   RaisePropertyChanged();
  }
 }

 public IObservable<StoreDetailsServicesViewModel.Parameter> OpenPopupServicesCommand => _navigatePopupServices
  .Debounce();

 public IObservable<Location> BuildRouteCommand => _buildRouteCommand.Debounce();

 public IObservable<PublicTransportViewModel.Parameter> NavigateToPublicTransportCommand => _navigateToPublicTransportCommand.Debounce();

 /// <summary>
 /// Filled by LoadStore through ReplaceRange, which swaps in the whole set in one call.
 /// </summary>
 public ObservableRangeCollection<StoreDetailsServicesItemViewModel> Services { get; } = new();
 #region Methods

  /// <summary>
  /// The position is fetched before LoadStore, because SetProperties reads it to decide
  /// IsLocationGetted and the distance.
  /// </summary>
  public override async Task Start()
 {
  await base.Start();

  // Fetched once per Start; a later direct call to LoadStore, for example from the error button,
  // reuses this position.
  _currentGeoPosition = await _locationService.GetGeoPosition();

  await LoadStore();
 }
 
 public async Task LoadStore()
 {
  State = VisualState.InProgress;

  // Takes the id from the Parameter given at construction, so this screen always loads the same
  // store.
  var loadResult =  await _storeRepository.FromCacheOrApiAsync(_parameter.StoreId);

  // On failure only State and the two error texts change; the previous _store, texts and Services
  // stay as they were.
  if (loadResult.IsFailure)
  {
   State = VisualState.Error;

   (ErrorMessage, ErrorHint) = _defaultErrorTranslator.Translate(loadResult.Error);

   return;
  }

  _store = loadResult.Value;
  SetProperties();

  // When the loaded store has no services, the collection is left as it is and not cleared.
  if (_store.Services.Any())
  {
   Services.ReplaceRange(_store.Services.Select(c=> _viewModelFactory(c, CloseDisposable)));
  }

  State = VisualState.Default;
 }

 public void OpenPopupServices()
 {
  _navigatePopupServices.OnNext(new StoreDetailsServicesViewModel.Parameter(_store));
 }

 /// <summary>
 /// The order matters: StoreLocation and IsLocationGetted must be set before GetDistanceText, which
 /// reads both.
 /// </summary>
 private void SetProperties()
 {
  NameText = _store.Name;
  StoreTypeText = _store.StoreFormat;
  AddressText = _store.Address;
  ScheduleText = _store.Schedule;
  // Example: a StoreFormat of "Гипермаркет" is lowered to "гипермаркет" and gets "е" appended,
  // giving "Услуги в гипермаркете"; an empty or null format gives just "Услуги".
  ServicesLabel = string.IsNullOrEmpty(_store.StoreFormat)? "Услуги" :  "Услуги в " + _store.StoreFormat.ToLower() + "е";
  DescriptionText = _store.Description;
  StoreLocation = new Location(_store.Latitude, _store.Longitude);

  IsLocationGetted = _currentGeoPosition != null;
  DistanceText = GetDistanceText();

  RaisePropertyChanged(nameof(IsPublicTransportExist));
  RaisePropertyChanged(nameof(IsScheduleExist));
 }

 /// <summary>
 /// Returns an empty string without a position. Example: 3.456 km gives "3.46 км" and exactly 5 km
 /// gives "5.00 км", while 7.2 km gives "более 5 км". Invariant culture keeps the decimal point a
 /// dot on every device locale.
 /// </summary>
 private string GetDistanceText()
 {
  if (!IsLocationGetted)
   return string.Empty;

  var distance = Location.CalculateDistance(_currentGeoPosition, StoreLocation, DistanceUnits.Kilometers);

  if (distance > 5)
   return "более 5 км";

  return distance.ToString("0.00", CultureInfo.InvariantCulture) + " км";
 }

 public void MakeCall()
 {
  // Uses the phone of the currently loaded store; before a successful load it is whatever the
  // empty FullStoreModel holds.
  _navigationService.CallTo(_store.Phone);
 }

 public void BuildRoute()
 {
  // Builds a new Location from the raw store coordinates instead of reusing StoreLocation.
  _buildRouteCommand.OnNext(new Location(_store.Latitude, _store.Longitude));
 }

 public void NavigateToPublicTransport()
 {
  _navigateToPublicTransportCommand.OnNext(new PublicTransportViewModel.Parameter(_store.PublicTransport));
 }

 /// <summary>
 /// InProgress is set while loading, Error after a failed load, and Default after a successful one
 /// and as the initial value.
 /// </summary>
 public enum VisualState
 {
  InProgress,
  Default,
  Error
 }

 /// <summary>
 /// Carries only the store id, which cannot be changed after construction.
 /// </summary>
 public class Parameter
 {
  public Parameter(int storeId)
  {
   StoreId = storeId;
  }

  public int StoreId { get; private set; }
 }

 #endregion
}
