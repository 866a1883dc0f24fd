/*
 * Drives a screen where the user picks how an order is received (delivery, express delivery,
 * pickup or car pickup), a city or region, a store and, for delivery, an address whose
 * deliverability is checked. Start asks for location permission, takes two location fixes, loads
 * cities and stores into the shared address context, then either restores the active store or
 * locates the region from the fix. Changes to ChosenReceivingMethod and ChosenDeliveryMethod are
 * observed and passed on to the address context, and delivery-store lookups are enqueued on a
 * TaskQueue. Save, retry and locate taps go through subjects whose subscriptions are disposed with
 * CloseDisposable. Save asks the ecom context whether the change affects the cart, then either
 * opens a popup or applies the change through AddressChanger and closes.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Akavache;
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels.Abstract;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Navigation;
using CSharpFunctionalExtensions;
using Result = CSharpFunctionalExtensions.Result;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Ecom.AddressStoreSelection.Logic;
using AsyncAwaitBestPractices;
using DryIoc;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using System.Reactive;
using Lanmerio.Common.Base.Errors;

namespace Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels
{
    /// <summary>
    /// Settable properties below share one pattern. Each compares with the stored value (ordinal
    /// for strings) and returns if equal. Otherwise it stores the value and raises PropertyChanged
    /// for itself and for every computed property that reads it, so bound derived texts refresh
    /// too.
    /// </summary>
    public class AddressViewModel : ScreenViewModel
    {
        /// <summary>
        /// Navigation input for the screen. With no arguments it means RegionDefault, Unknown and
        /// no offer. The constructor maps RegionDefault to Pickup.
        /// </summary>
        public class Parameter
        {
            public NavigatedFrom NavigatedFrom { get; }
            public ReceivingMethod ReceivingMethod { get; }
            
            /// <summary>
            /// Passed through unchanged on save, either into the change-cart popup parameter or
            /// into AddressChanger.Change.
            /// </summary>
            public ProductOffer? ProductOffer { get; }

            public Parameter(ReceivingMethod receivingMethod = ReceivingMethod.RegionDefault,
                NavigatedFrom navigatedFrom = NavigatedFrom.Unknown,
                ProductOffer? offer = null)
            {
                NavigatedFrom = navigatedFrom;
                ReceivingMethod = receivingMethod;
                ProductOffer = offer;
            }
        }

        /// <summary>
        /// Shortcut to the address context's selected receiving method. It throws
        /// NotImplementedException when none is selected, so every member reading it needs the
        /// context to have a selected method at that moment.
        /// </summary>
        private ReceivingMethodItemViewModel SelectedReceivingMethodItemViewModelData =>
            _addressContext.SelectedReceivingMethod ?? throw new NotImplementedException();
        
        /// <summary>
        /// Triggered only after AddressChanger.Change succeeds in Save.
        /// </summary>
        public UICommand CloseCommand { get; } = new UICommand();
        public UICommand DismissCommand { get; } = new UICommand();
        

        /// <summary>
        /// Both commands map the parameter to itself, so whatever triggers them hands the same
        /// parameter object to the subscriber that opens the selector or suggester.
        /// </summary>
        public readonly UICommand<CitySelectorViewModel.Parameter, CitySelectorViewModel.Parameter>
            OpenCitySelectorCommand = new(p => p);

        public readonly UICommand<AddressSuggestionViewModel.Parameter, AddressSuggestionViewModel.Parameter>
            OpenAddressSuggestorCommand = new(p => p);

        /// <summary>
        /// Triggered by Save when CanChange reports true. The view then shows the popup with the
        /// method, the manual-region flag, the first-time flag, the last address and the offer.
        /// </summary>
        public UICommand<ChangeCartItemsPopupViewModel.Parameter> OpenPopupChangeCartItemsCommand { get; } = new();

        private readonly Subject<Unit> _closeInputSubject = new();
        /// <summary>
        /// Each save tap pushes here; the constructor subscribes it to Save through
        /// PerformDebouncingTask.
        /// </summary>
        private readonly Subject<Unit> _saveSubject = new();
        private readonly Subject<Unit> _deliveryCheckSubject = new();
        /// <summary>
        /// Pushed by the locate button and consumed in the constructor with a 300 debounce before
        /// LocateRegionAndDeliveryAddress runs.
        /// </summary>
        private readonly Subject<Unit> _locateRegionAndDeliveryAddressSubject = new();
        /// <summary>
        /// Every delivery-store lookup is enqueued here rather than run directly: from a
        /// suggestion, a retry, or a receiving-method change.
        /// </summary>
        private readonly TaskQueue _findAvailableStoresQueue = new();

        /// <summary>
        /// Snackbar text shown one second after setup when the initial location fix failed.
        /// </summary>
        private const string WeDontKnowWhereYouAre = "Мы не знаем, где вы находитесь. Разрешите приложению доступ к геолокации в настройках смартфона или выберите адрес вручную.";
        private readonly Parameter _parameter;
        private readonly IEcomContext _ecomContext;
        private readonly IInfoMessageService _infoMessageService;
        private readonly ILocationProvider _locationProvider;
        private readonly GeolocateAddressUseCase _geolocateAddressUseCase;
        private readonly AvailableDeliveryStoresFinder _availableDeliveryStoresFinder;
        private readonly RegionLocator _regionLocator;
        private readonly DefaultErrorTranslator _errorTranslator;
        private readonly IAddressContext _addressContext;
        private readonly AddressChanger _addressChanger;
        private readonly Cart.Cart _cart;
        /// <summary>
        /// Captured once in the constructor from ReceivingMethodNotSelected and passed unchanged to
        /// the popup or AddressChanger on save.
        /// </summary>
        private readonly bool _isFirstTimeAddressSelection;
        /// <summary>
        /// Last address picked from a suggestion or from geolocation; null until one is chosen.
        /// Retry and Save read it, and SetAddressAndFindStoresIfNeeded prefers it over the saved
        /// delivery address.
        /// </summary>
        private DeliveryAddress? _lastSelectedAddressModel;
        /// <summary>
        /// Starts as IsStoreSelectedManually. It becomes true on a manual city choice and false
        /// after a geolocated address is applied.
        /// </summary>
        private bool _regionSelectedManually;
        /// <summary>
        /// Remembers the emptyAddress argument of the last SetSelectedCityPosition call. While
        /// true, OnChangeReceivingMethod skips the automatic delivery re-check.
        /// </summary>
        private bool _emptyAddressWhenRegionChange;
        /// <summary>
        /// Cancels the lookup started by the previous receiving-method change. It stays null until
        /// a change first takes the delivery branch.
        /// </summary>
        private CancellationTokenSource _changeReceivingMethodCancellationTokenSource ;
        
        public string WhereToDeliverOrder => "Куда доставить заказ?";
        public string ChooseAddress => "Укажите адрес";
        public string CityOrRegionText => "Город или регион";
        public string SelectReceivingTypeText => "Выберите способ получения";
        public string DeliveryText => "Доставка";
        public string PickupText => "Самовывоз";
        public string CarPickupText => "Авто";
        private string _selectAddressText = string.Empty;
        /// <summary>
        /// Set to one of two headings in the constructor, depending on whether the ecom context
        /// already has a delivery address. SetAddressAndFindStoresIfNeeded switches it to the
        /// second heading.
        /// </summary>
        public string SelectAddressText
        {
            get => _selectAddressText;
            private set
            {
                if (string.Equals(_selectAddressText, value, StringComparison.Ordinal)) return;
                _selectAddressText = value;
                RaisePropertyChanged();
            }
        }
        
        public string StreetHouseText => "Улица, дом";

        private bool _selectAddressInformerVisible;
        /// <summary>
        /// Visible only while the ecom context has no delivery address at construction. It is
        /// hidden once a saved address is re-checked.
        /// </summary>
        public bool SelectAddressInformerVisible
        {
            get => _selectAddressInformerVisible;
            private set
            {
                if (_selectAddressInformerVisible == value) return;
                _selectAddressInformerVisible = value;
                RaisePropertyChanged();
            }
        }
        public string SelectAddressInformerText => "Введите адрес, чтобы\u00A0узнать, сможем\u00A0ли\u00A0мы доставить ваш\u00A0заказ:";

        public string SaveButtonText => "Сохранить";
        
        private string _errorTitle = string.Empty;
        public string ErrorTitle
        {
            get => _errorTitle;
            private set
            {
                if (string.Equals(_errorTitle, value, StringComparison.Ordinal)) return;
                _errorTitle = value;
                RaisePropertyChanged();
            }
        }
        
        private string _errorMessage = string.Empty;
        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal)) return;
                _errorMessage = value;
                RaisePropertyChanged();
            }
        }
        public string ErrorText => "Произошла ошибка";
        public string Retry => "Повторить";
        public string PickupTitle => "Магазин для самовывоза";
        public string CarPickupTitle => "Магазин для Авто";
        public string NoDeliveryMessage => "По указанному адресу доставка недоступна";
        public string NoPickupStoresMessage => "Увы, в вашем регионе нет доступных магазинов для самовывоза.";
        public string NoCarPickupStoresMessage => "Увы, в вашем регионе нет доступных магазинов для самовывоза.";
        public string CarPickupInfoMessage => "Вы подъедете в\u00A0специальную зону на\u00A0парковке, а\u00A0мы\u00A0принесем заказ";
        public string AddressValidationErrorText => "Не удалось определить местоположение";
        public string DeliveryTypeTitle => "Выберите тип доставки";
        /// <summary>
        /// The block shows only when at least one delivery type is available, an address is
        /// entered, and the last check did not end in NoDelivery. The setters of
        /// ExpressDeliveryVisible, StandardDeliveryVisible, Address and DeliveryCheckState raise
        /// this name so the view re-evaluates it.
        /// </summary>
        public bool DeliveryTypesBlockVisible => (ExpressDeliveryVisible || StandardDeliveryVisible) && AddressIsNotEmpty && DeliveryCheckState != DeliveryCheckVisualState.NoDelivery;
        public string DeliveryTypeExpressTitle => "Экспресс";
        /// <summary>
        /// Example: ExpressDeliveryTime 0 gives an empty subtitle. A value of 45 gives a two-line
        /// text containing 45.
        /// </summary>
        public string DeliveryTypeExpressSubtitle => ExpressDeliveryTime == 0 ? "" : $"Доставим\nза {ExpressDeliveryTime} минут";
        public string DeliveryTypeStandardTitle => "Доставка";
        /// <summary>
        /// Empty when DeliveryStartTime is empty, which happens when SetupDeliveryView could not
        /// parse the store's start time.
        /// </summary>
        public string DeliveryTypeStandardSubtitle => string.IsNullOrEmpty(DeliveryStartTime) ? "" : $"Доступна\n{DeliveryStartDay} с {DeliveryStartTime}";
        
        private bool _standardDeliveryVisible;
        public bool StandardDeliveryVisible
        {
            get => _standardDeliveryVisible;
            set
            {
                if (_standardDeliveryVisible == value) return;
                _standardDeliveryVisible = value;
                RaisePropertyChanged(nameof(DeliveryTypesBlockVisible));
                RaisePropertyChanged();
            }
        }

        private bool _expressDeliveryVisible;
        public bool ExpressDeliveryVisible
        {
            get => _expressDeliveryVisible;
            set
            {
                if (_expressDeliveryVisible == value) return;
                _expressDeliveryVisible = value;
                RaisePropertyChanged(nameof(DeliveryTypesBlockVisible));
                RaisePropertyChanged();
            }
        }
        
        /// <summary>
        /// ChosenDeliveryMethod ExpressDelivery selects the express amounts; any other value,
        /// including the default Delivery, selects the standard ones. Each cost setter and the
        /// ChosenDeliveryMethod setter raise this name.
        /// </summary>
        public string DeliveryTypeMinOrderSumWarningText =>
            ChosenDeliveryMethod == ReceivingMethod.ExpressDelivery
                ? ExpressTypeMinOrderSumWarningText
                : StandardDeliveryTypeMinOrderSumWarningText;
        private string ExpressTypeMinOrderSumWarningText => $"Минимальная сумма заказа: {ExpressDeliveryCostMin} ₽. Бесплатная доставка от {ExpressDeliveryCostFree} ₽";
        private string StandardDeliveryTypeMinOrderSumWarningText => $"Минимальная сумма заказа: {StandardDeliveryCostMin} ₽. Бесплатная доставка от {StandardDeliveryCostFree} ₽";
        
        /// <summary>
        /// This field and the cost, time and start-day fields below are filled by SetupDeliveryView
        /// from the chosen delivery store. Numeric values fall back to 0 when there is no store.
        /// </summary>
        private int _expressDeliveryCostMin;
        private int ExpressDeliveryCostMin
        {
            get => _expressDeliveryCostMin;
            set
            {
                if (_expressDeliveryCostMin == value) return;
                _expressDeliveryCostMin = value;
                RaisePropertyChanged(nameof(ExpressTypeMinOrderSumWarningText));
                RaisePropertyChanged(nameof(DeliveryTypeMinOrderSumWarningText));
                RaisePropertyChanged();
            }
        }
        
        private int _expressDeliveryCostFree;
        private int ExpressDeliveryCostFree
        {
            get => _expressDeliveryCostFree;
            set
            {
                if (_expressDeliveryCostFree == value) return;
                _expressDeliveryCostFree = value;
                RaisePropertyChanged(nameof(ExpressTypeMinOrderSumWarningText));
                RaisePropertyChanged(nameof(DeliveryTypeMinOrderSumWarningText));
                RaisePropertyChanged();
            }
        }
        
        private int _expressDeliveryTime;
        private int ExpressDeliveryTime
        {
            get => _expressDeliveryTime;
            set
            {
                if (_expressDeliveryTime == value) return;
                _expressDeliveryTime = value;
                RaisePropertyChanged(nameof(DeliveryTypeExpressSubtitle));
                RaisePropertyChanged();
            }
        }
        
        private int _standardDeliveryCostMin;
        private int StandardDeliveryCostMin
        {
            get => _standardDeliveryCostMin;
            set
            {
                if (_standardDeliveryCostMin == value) return;
                _standardDeliveryCostMin = value;
                RaisePropertyChanged(nameof(StandardDeliveryTypeMinOrderSumWarningText));
                RaisePropertyChanged(nameof(DeliveryTypeMinOrderSumWarningText));
                RaisePropertyChanged();
            }
        }
        
        private int _standardDeliveryCostFree;
        private int StandardDeliveryCostFree
        {
            get => _standardDeliveryCostFree;
            set
            {
                if (_standardDeliveryCostFree == value) return;
                _standardDeliveryCostFree = value;
                RaisePropertyChanged(nameof(StandardDeliveryTypeMinOrderSumWarningText));
                RaisePropertyChanged(nameof(DeliveryTypeMinOrderSumWarningText));
                RaisePropertyChanged();
            }
        }
        
        private string _deliveryStartDay = "";
        private string DeliveryStartDay
        {
            get => _deliveryStartDay;
            set
            {
                if (string.Equals(_deliveryStartDay, value, StringComparison.Ordinal)) return;
                _deliveryStartDay = value;
                RaisePropertyChanged(nameof(DeliveryTypeStandardSubtitle));
                RaisePropertyChanged();
            }
        }
        
        private string _deliveryStartTime = "";
        private string DeliveryStartTime
        {
            get => _deliveryStartTime;
            set
            {
                if (string.Equals(_deliveryStartTime, value, StringComparison.Ordinal)) return;
                _deliveryStartTime = value;
                RaisePropertyChanged(nameof(DeliveryTypeStandardSubtitle));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts as InProgress. Start switches it to Default after 300 ms, and lookups,
        /// geolocation and save set it to InProgress and back around their async work.
        /// </summary>
        private VisualState _state = VisualState.InProgress;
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
        /// Every Address change raises this together with DeliveryTypesBlockVisible.
        /// </summary>
        public bool AddressIsNotEmpty => !string.IsNullOrEmpty(Address);
        
        private string _address = string.Empty;
        public string Address
        {
            get => _address;
            set
            {
                if (string.Equals(_address, value, StringComparison.Ordinal)) return;
                _address = value;
                RaisePropertyChanged(nameof(AddressIsNotEmpty));
                RaisePropertyChanged(nameof(DeliveryTypesBlockVisible));
                RaisePropertyChanged();
            }
        }
        
        private string? _addressValidationText;
        public string? AddressValidationText
        {
            get => _addressValidationText;
            private set
            {
                if (string.Equals(_addressValidationText, value, StringComparison.Ordinal)) return;
                _addressValidationText = value;
                RaisePropertyChanged();
            }
        }
        
        /// <summary>
        /// None after a city change; InProgress while a lookup runs; HasDelivery on success;
        /// NoDelivery when the lookup fails with NoStoreForDelivery; Error for any other failure.
        /// </summary>
        public enum DeliveryCheckVisualState
        {
            None,
            HasDelivery,
            InProgress,
            NoDelivery,
            Error
        }

        private DeliveryCheckVisualState _deliveryCheckState;
        public DeliveryCheckVisualState DeliveryCheckState
        {
            get => _deliveryCheckState;
            private set
            {
                if (_deliveryCheckState == value) return;
                _deliveryCheckState = value;
                RaisePropertyChanged(nameof(DeliveryTypesBlockVisible));
                RaisePropertyChanged();
            }
        }

        private ReceivingMethod _chosenReceivingMethod;
        /// <summary>
        /// A delivery kind set here is also copied into ChosenDeliveryMethod, which therefore keeps
        /// the last delivery kind while pickup is shown. Example: going from Pickup to
        /// ExpressDelivery sets both. Going back to Pickup leaves ChosenDeliveryMethod at
        /// ExpressDelivery.
        /// </summary>
        public ReceivingMethod ChosenReceivingMethod
        {
            get => _chosenReceivingMethod;
            set
            { 
                if (_chosenReceivingMethod == value) return;
                _chosenReceivingMethod = value;
                RaisePropertyChanged();

                // The copy runs after this property's own notification, so a subscriber to
                // ChosenReceivingMethod sees the new value before ChosenDeliveryMethod changes.
                if (_chosenReceivingMethod.IsDelivery())
                    ChosenDeliveryMethod = _chosenReceivingMethod;
            }
        }
        
        /// <summary>
        /// Starts at Delivery, so the standard texts are used until express is chosen.
        /// </summary>
        private ReceivingMethod _chosenDeliveryMethod = ReceivingMethod.Delivery;
        public ReceivingMethod ChosenDeliveryMethod
        {
            get => _chosenDeliveryMethod;
            set
            {
                if (_chosenDeliveryMethod == value) return;
                _chosenDeliveryMethod = value;
                RaisePropertyChanged(nameof(DeliveryTypeMinOrderSumWarningText));
                RaisePropertyChanged();
            }
        }
        
        
        public enum NavigatedFrom
        {
            Home,
            Cart,
            Catalog,
            Unknown
        }
        
        /// <summary>
        /// The lists are usually changed in place with ReplaceRange, AddRange and Clear, followed
        /// by an explicit RaisePropertyChanged. The setters run only when a new collection instance
        /// is assigned.
        /// </summary>
        private ObservableRangeCollection<StoreItemViewModel> _pickUpStores = new();
        public ObservableRangeCollection<StoreItemViewModel> PickUpStores
        {
            get => _pickUpStores;
            set 
            {
                if(Equals(_pickUpStores, value)) return;
                _pickUpStores = value;
                RaisePropertyChanged();
            }
        }

        private ObservableRangeCollection<StoreItemViewModel> _carPickUpStores = new();
        public ObservableRangeCollection<StoreItemViewModel> CarPickUpStores
        {
            get => _carPickUpStores;
            set 
            {
                if(Equals(_carPickUpStores, value)) return;
                _carPickUpStores = value;
                RaisePropertyChanged();
            }
        }
        
        private ObservableRangeCollection<StoreItemViewModel> _deliveryStores = new();
        public ObservableRangeCollection<StoreItemViewModel> DeliveryStores
        {
            get => _deliveryStores;
            set 
            {
                if(Equals(_deliveryStores, value)) return;
                _deliveryStores = value;
                RaisePropertyChanged();
            }
        }
        
        private string _selectedCityName = string.Empty;
        public string SelectedCityName
        {
            get => _selectedCityName;
            private set
            {
                if (string.Equals(_selectedCityName, value, StringComparison.Ordinal)) return;
                _selectedCityName = value;
                RaisePropertyChanged();
            }
        }
        
        private string _selectedCityId = string.Empty;
        public string SelectedCityId
        {
            get => _selectedCityId;
            private set
            {
                if (string.Equals(_selectedCityId, value, StringComparison.Ordinal)) return;
                _selectedCityId = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Index into the selected receiving method's AllCities. It is also passed to the city
        /// selector as the preselected row.
        /// </summary>
        private int _selectedCityPosition;
        public int SelectedCityPosition
        {
            get => _selectedCityPosition;
            set
            {
                if (_selectedCityPosition == value) return;
                _selectedCityPosition = value;
                RaisePropertyChanged();
            }
        }
        
        /// <summary>
        /// The three availability flags come from whether the address context returns any store of
        /// that method for the current city.
        /// </summary>
        private bool _deliveryAvailable;
        public bool DeliveryAvailable
        {
            get => _deliveryAvailable;
            private set
            {
                if (_deliveryAvailable == value) return;
                _deliveryAvailable = value;
                RaisePropertyChanged();
            }
        }
        
        private bool _pickupAvailable;
        public bool PickupAvailable
        {
            get => _pickupAvailable;
            private set
            {
                if (_pickupAvailable == value) return;
                _pickupAvailable = value;
                RaisePropertyChanged();
            }
        }
        
        private bool _carPickupAvailable;
        public bool CarPickupAvailable
        {
            get => _carPickupAvailable;
            private set
            {
                if (_carPickupAvailable == value) return;
                _carPickupAvailable = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Recomputed by GetSaveButtonState after city, store and lookup changes. It is forced to
        /// false while a lookup runs and after failed geolocation.
        /// </summary>
        private bool _saveEnabled;
        public bool SaveEnabled
        {
            get => _saveEnabled;
            private set
            {
                if (_saveEnabled == value) return;
                _saveEnabled = value;
                RaisePropertyChanged();
            }
        }

        public AddressViewModel(Parameter parameter,
            IEcomContext ecomContext,
            IAddressContext addressContext,
            AddressChanger addressChanger,
            IInfoMessageService infoMessageService,
            ILocationProvider locationProvider,
            GeolocateAddressUseCase geolocateAddressUseCase,
            AvailableDeliveryStoresFinder availableDeliveryStoresUseCase,
            RegionLocator regionLocator,
            DefaultErrorTranslator errorTranslator)
        {
            _parameter = parameter;
            _ecomContext = ecomContext;
            _addressContext = addressContext;
            _addressChanger = addressChanger;
    
            _infoMessageService = infoMessageService;
            _locationProvider = locationProvider;
            _geolocateAddressUseCase = geolocateAddressUseCase;
            _availableDeliveryStoresFinder = availableDeliveryStoresUseCase;
            _regionLocator = regionLocator;
            _errorTranslator = errorTranslator;
            // The cart comes from the container with IfUnresolved.Throw, so construction fails if
            // it is not registered.
            _cart = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<Cart.Cart>(IfUnresolved.Throw);
            _regionSelectedManually = _ecomContext.IsStoreSelectedManually;
            _isFirstTimeAddressSelection = ecomContext.ReceivingMethodNotSelected;
            // Example: Parameter() yields Pickup, while Parameter(ExpressDelivery) yields
            // ExpressDelivery and, through the setter, ChosenDeliveryMethod ExpressDelivery. No
            // subscription exists yet, so Start's StartWith processes this initial value.
            ChosenReceivingMethod = _parameter.ReceivingMethod == ReceivingMethod.RegionDefault ? ReceivingMethod.Pickup : _parameter.ReceivingMethod;
            
            SelectAddressText = _ecomContext.DeliveryAddress == null ? "Укажите адрес" : "Куда доставить заказ?";
            SelectAddressInformerVisible = _ecomContext.DeliveryAddress == null;
            
            // Preselects express as the delivery type when the current order method is express,
            // even if the screen opened on pickup.
            if (_ecomContext.ReceivingMethod == ReceivingMethod.ExpressDelivery)
                ChosenDeliveryMethod = ReceivingMethod.ExpressDelivery;
            
            // Save presses run through PerformDebouncingTask, and the subscription ends with
            // CloseDisposable.
            _saveSubject
                .PerformDebouncingTask(_ => Save())
                .Subscribe()
                .AddTo(CloseDisposable);
            
            _locateRegionAndDeliveryAddressSubject
                .Debounce(300)
                .PerformTask(_ => LocateRegionAndDeliveryAddress())
                .Subscribe()
                .AddTo(CloseDisposable);

            // Retry re-runs the lookup for the last selected address and does nothing while none
            // has been chosen. It passes CancellationToken.None, so a later method change cannot
            // cancel it.
            _deliveryCheckSubject
                .Debounce(300)
                .PerformTask(_ => _lastSelectedAddressModel == null ? Task.CompletedTask : AddFindStoresToQueue(_lastSelectedAddressModel, CancellationToken.None))
                .Subscribe()
                .AddTo(CloseDisposable);
        }

        /// <summary>
        /// Order matters here: InitAddressViewModel finishes before the property subscriptions
        /// exist, so its changes to ChosenReceivingMethod fire no handler. StartWith then pushes
        /// the current value once so OnChangeReceivingMethod runs for it.
        /// </summary>
        public override async Task Start()
        {
            await base.Start();
            await InitAddressViewModel();
            
            this.OnPropertyChanges(x => x.ChosenReceivingMethod).StartWith(ChosenReceivingMethod)
                .PerformDebouncingTask(OnChangeReceivingMethod)
                .Subscribe()
                .AddTo(CloseDisposable);
            
            this.OnPropertyChanges(x => x.ChosenDeliveryMethod)
                .PerformDebouncingTask(OnChangeDeliveryMethod)
                .Subscribe()
                .AddTo(CloseDisposable);
            
            // Not awaited. Start returns at once, and State turns Default about 300 ms later.
            Task.Delay(300).ContinueWith(_ =>
            {
                State = VisualState.Default;
            }).SafeFireAndForget();
        }

        /// <summary>
        /// Builds the city name list from AllCities and reads the position from the selected method
        /// item. It throws if no receiving method is selected.
        /// </summary>
        public void OpenCityOrRegionSelector()
        {
            var cities = _addressContext.SelectedReceivingMethod!.AllCities
                .Select(x => x.Name)
                .ToList();
            SelectedCityPosition = SelectedReceivingMethodItemViewModelData.SelectedCityPosition;
            
            OpenCitySelectorCommand.Trigger(new CitySelectorViewModel.Parameter(cities, SelectedCityPosition));
        }

        /// <summary>
        /// The city is set on the address context first so that SelectedCity already reflects the
        /// position when its name and id are read.
        /// </summary>
        public void SetSelectedCityPosition(int position, 
            bool manual = true, 
            bool setDefaultStore = true,
            bool emptyAddress = false)
        {
            _addressContext.SetCity(position);
            
            SelectedCityPosition = position;
            SelectedCityName = _addressContext.SelectedReceivingMethod!.SelectedCity.Name;
            SelectedCityId = _addressContext.SelectedReceivingMethod!.SelectedCity.FiasId;
            _emptyAddressWhenRegionChange = emptyAddress;
            // With emptyAddress the field is cleared; otherwise it is restored from the saved
            // delivery address line, or becomes empty when there is none.
            Address = emptyAddress ? string.Empty : _ecomContext.DeliveryAddress?.AddressLine ?? string.Empty;
            
            // Only ever sets the flag; a non-manual call leaves an earlier manual choice in place.
            if (manual)
                _regionSelectedManually = true;
            
            // Resets the check state so a result from the previous city no longer hides the
            // delivery-type block or shows as the current outcome.
            DeliveryCheckState = DeliveryCheckVisualState.None;
            UpdateStoresAfterChangingCity();
            
            var selectedStore = SelectedReceivingMethodItemViewModelData.SelectedStore;
            var defaultStore = SelectedReceivingMethodItemViewModelData.DefaultStore;
            // When the selected and default stores share a city FiasId the user's store is kept.
            // Two null stores also compare equal here. Otherwise the default store replaces it if
            // requested and present.
            if (selectedStore?.Store.City.FiasId == defaultStore?.Store.City.FiasId)
                return;
            
            if(setDefaultStore && defaultStore != null)
                SelectStore(defaultStore);
        }

        public void OpenAddressSuggester()
        {
            // Passes the current address text and the selected city's ChildFiasIds to the
            // suggester.
            OpenAddressSuggestorCommand.Trigger(new AddressSuggestionViewModel.Parameter(Address, SelectedReceivingMethodItemViewModelData.SelectedCity.ChildFiasIds));
        }

        /// <summary>
        /// Clears the old validation text, remembers the address and shows its line. It then starts
        /// a lookup that is not awaited and that no method change can cancel.
        /// </summary>
        public void OnAddressSuggestionSelected(DeliveryAddress address)
        {
            AddressValidationText = null;
            _lastSelectedAddressModel = address;
            Address = _lastSelectedAddressModel.AddressLine;
            AddFindStoresToQueue(address, CancellationToken.None).SafeFireAndForget();
        }
        
        public void OnLocateRegionAndDeliveryAddressClicked()
        {
            _locateRegionAndDeliveryAddressSubject.OnNext(Unit.Default);
        }

        public void OnStoreSelected(StoreItemViewModel storeItemViewModel)
        {
            SelectStore(storeItemViewModel);
        }

        public void OnClose()
        {
            _closeInputSubject.OnNext(Unit.Default);
        }

        public void OnSaveClick()
        {
            // The analytics click is logged for every tap, before the save is queued.
            var firebaseEventName = "main_delivery_adress_tap_on_save_adress";
            AppAnalytics.Firebase.ButtonClick(firebaseEventName);
            _saveSubject.OnNext(Unit.Default);
        }
        
        public void OnRetryDeliveryCheck()
        {
            _deliveryCheckSubject.OnNext(Unit.Default);
        }
        
        /// <summary>
        /// Permission is requested before either location call. Two fixes run concurrently: Best is
        /// used to set up shops and cities, Default to locate the region. Each returns a Result, so
        /// a failed fix reaches the later steps as a failure value.
        /// </summary>
        private async Task InitAddressViewModel()
        {
            await _locationProvider.GetPermissionAsync();
            
            var highLocationTask = GetLocation(GeolocationAccuracy.Best);
            var defaultLocationTask = GetLocation(GeolocationAccuracy.Default);
            await Task.WhenAll(highLocationTask, defaultLocationTask);
            
            // Both tasks have completed after WhenAll, so reading Result does not block.
            await SetupShopsAndCities(highLocationTask.Result);
            await TryLocateRegionAndStore(defaultLocationTask.Result);
        }

        private async Task<Result<Microsoft.Maui.Devices.Sensors.Location, DomainError>> GetLocation(GeolocationAccuracy accuracy)
        {
            // Yielding lets the method return its task before calling the provider, so both
            // accuracy requests are in flight together. Each call is not user-requested and has a
            // 5 s timeout.
            await Task.Yield();
            return await _locationProvider.GetLocation(userRequested: false, accuracy: accuracy, timeOut: TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// With a fix, the context gets the location; without one, it is set up without it. The
        /// snackbar is then scheduled one second later without awaiting, and the error is
        /// translated into ErrorTitle and ErrorMessage.
        /// </summary>
        private async Task SetupShopsAndCities(Result<Microsoft.Maui.Devices.Sensors.Location, DomainError> locationResult)
        {
            await Task.Yield();
            if (locationResult.IsSuccess)
            {
                await _addressContext.SetupShopsAndCities(ChosenReceivingMethod, locationResult.Value);
            }
            else
            {
                await _addressContext.SetupShopsAndCities(ChosenReceivingMethod);
                
                Task.Delay(1000).ContinueWith(_ =>
                {
                    _infoMessageService.ShowSnackbar(WeDontKnowWhereYouAre, SnackbarImage.Error, 5);
                }).SafeFireAndForget();
                
                var (title, message) = _errorTranslator.Translate(locationResult.Error);
                ErrorTitle = title;
                ErrorMessage = message;
            }
        }

        /// <summary>
        /// A store chosen manually earlier skips geolocation and restores the active store.
        /// Otherwise any failure to locate a region falls back to the same default.
        /// </summary>
        private async Task TryLocateRegionAndStore(Result<Microsoft.Maui.Devices.Sensors.Location, DomainError> locationResult)
        {
            await Task.Yield();
            if (_ecomContext.IsStoreSelectedManually)
            {
                SetDefaultActiveRegionAndStore();
                return;
            }
            await TryLocateRegionAtStart(locationResult)
                .TapError(_ => SetDefaultActiveRegionAndStore());
        }
        
        /// <summary>
        /// Cancels the previous method's lookup token before anything else, so its result is
        /// dropped once the finder returns.
        /// </summary>
        private async Task OnChangeReceivingMethod(ReceivingMethod receivingMethod)
        {
            _changeReceivingMethodCancellationTokenSource?.Cancel();
            _addressContext.SetReceivingMethod(receivingMethod);
            
            // Re-checks delivery only for a delivery kind, with a saved delivery address, and when
            // the last city change did not empty the address. Save stays disabled while that check
            // runs. Other cases just recompute the Save state.
            if (receivingMethod.IsDelivery() && _ecomContext.DeliveryAddress != null && !_emptyAddressWhenRegionChange)
            {
                SaveEnabled = false;
                _changeReceivingMethodCancellationTokenSource = new CancellationTokenSource();
                State = VisualState.InProgress;
                await SetAddressAndFindStoresIfNeeded(_changeReceivingMethodCancellationTokenSource.Token);
                State = VisualState.Default;
            }
            else
            {
                SaveEnabled = GetSaveButtonState();
            }
            
            // Also fires on Start when the initial method is Pickup, because of StartWith.
            if (receivingMethod == ReceivingMethod.Pickup)
            {
                AppAnalytics.Firebase.ButtonClick("main_delivery_adress_tap_on_pickup");
            }
        }

        /// <summary>
        /// Forwards the delivery type to the address context; nothing else reacts to it here.
        /// </summary>
        private async Task OnChangeDeliveryMethod(ReceivingMethod receivingMethod)
        {
            _addressContext.SetReceivingMethod(receivingMethod);
        }

        /// <summary>
        /// An empty Address is filled from the saved delivery address. If it is still empty or no
        /// address is saved, no lookup is queued. Otherwise the last picked address wins over the
        /// saved one.
        /// </summary>
        private Task SetAddressAndFindStoresIfNeeded(CancellationToken cancellationToken)
        {
            Address = string.IsNullOrEmpty(Address) ? _ecomContext.DeliveryAddress?.AddressLine ?? string.Empty : Address;
            if (string.IsNullOrEmpty(Address) || _ecomContext.DeliveryAddress == null)
                return Task.CompletedTask;
            
            SelectAddressText = "Куда доставить заказ?";
            SelectAddressInformerVisible = false;
            
            return AddFindStoresToQueue(_lastSelectedAddressModel ?? _ecomContext.DeliveryAddress, cancellationToken);
        }

        /// <summary>
        /// Does nothing when no receiving method is selected. The availability flags are set
        /// immediately, but the bound lists are replaced later on the main thread.
        /// </summary>
        private void UpdateStoresAfterChangingCity()
        {
            if (_addressContext.SelectedReceivingMethod is null)
                return;

            DeliveryAvailable = _addressContext.GetStores(ReceivingMethod.Delivery).Any();

            {
                var pickupStores = _addressContext.GetStores(ReceivingMethod.Pickup);
                PickupAvailable = pickupStores.Any();
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    PickUpStores.ReplaceRange(pickupStores);
                    RaisePropertyChanged(nameof(PickUpStores));
                });
            }

            {
                var carPickupStore = _addressContext.GetStores(ReceivingMethod.CarPickup);
                CarPickupAvailable = carPickupStore.Any();
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    CarPickUpStores.ReplaceRange(carPickupStore);
                    RaisePropertyChanged(nameof(CarPickUpStores));
                });
            }

            SaveEnabled = GetSaveButtonState();
        }
        
        /// <summary>
        /// Delegates to the selected method item's rule, using the current delivery type and
        /// address text.
        /// </summary>
        private bool GetSaveButtonState()
        {
            return SelectedReceivingMethodItemViewModelData.IsSaveButtonEnabled(ChosenDeliveryMethod, Address);
        }

        /// <summary>
        /// The item may be a fresh instance not contained in any list, so the lists are matched by
        /// Store.Id rather than by reference. Every item with that id in all three lists ends up
        /// selected and the rest deselected.
        /// </summary>
        private void SelectStore(StoreItemViewModel storeItemViewModel)
        {
            storeItemViewModel.Selected = true;
            _addressContext.SetStore(storeItemViewModel);

            void SelectStoreInList(IEnumerable<StoreItemViewModel> stores, StoreItemViewModel selectedStore)
            {
                foreach (var s in stores)
                    s.Selected = s.Store.Id == selectedStore.Store.Id;
            }

            SelectStoreInList(PickUpStores, storeItemViewModel);
            SelectStoreInList(CarPickUpStores, storeItemViewModel);
            SelectStoreInList(DeliveryStores, storeItemViewModel);

            SaveEnabled = GetSaveButtonState();
        }

        /// <summary>
        /// Returns the queued task; callers either await it or fire and forget it.
        /// </summary>
        private Task AddFindStoresToQueue(DeliveryAddress address, CancellationToken cancellationToken)
        {
            return _findAvailableStoresQueue.Enqueue(() => FindAvailableDeliveryStore(address, cancellationToken));
        }

        /// <summary>
        /// Save is disabled first, even when the token is already cancelled. The token is checked
        /// before and after the finder call but not passed to it. A cancelled lookup therefore
        /// still runs to the end, but its stores are discarded and only State is reset.
        /// </summary>
        private async Task FindAvailableDeliveryStore(DeliveryAddress address, CancellationToken cancellationToken)
        {
            SaveEnabled = false;
            if (cancellationToken.IsCancellationRequested)
                return;
            DeliveryCheckState = DeliveryCheckVisualState.InProgress;
            State = VisualState.InProgress;
            
            var stores = await _availableDeliveryStoresFinder.FindAllStores(address);
            
            if (cancellationToken.IsCancellationRequested)
            {
                State = VisualState.Default;
                return;
            }
            
            if (stores.IsSuccess)
            {
                SetupDeliveryView(stores.Value);
                SaveEnabled = GetSaveButtonState();
            }
            else
            {
                // On failure Save stays disabled.
                SetupDeliveryViewError(stores.Error);
            }

            // Awaited, so the queue moves on only after State returns to Default about 300 ms
            // later.
            await Task.Delay(300).ContinueWith(_ =>
            {
                State = VisualState.Default;
            });
        }

        /// <summary>
        /// Store choice by priority: first with both express and standard, else first with either,
        /// else the first store. Example: [A delivery only, B express and delivery] picks B; [A
        /// neither, B express only] picks B; [A neither] picks A. An empty list gives null, false
        /// flags and zero costs.
        /// </summary>
        private void SetupDeliveryView(List<Store> stores)
        {
            DeliveryCheckState = DeliveryCheckVisualState.HasDelivery;
            var deliveryStore = stores.FirstOrDefault(s => s.HasExpressDeliveryWithTimePeriod && s.HasDelivery) ??
                                stores.FirstOrDefault(s => s.HasExpressDeliveryWithTimePeriod || s.HasDelivery) ??
                                stores.FirstOrDefault();

            ExpressDeliveryVisible = deliveryStore?.HasExpressDeliveryWithTimePeriod ?? false;
            StandardDeliveryVisible = deliveryStore?.HasDelivery ?? false;
            
            ExpressDeliveryCostMin = deliveryStore?.ExpressCostMin ?? 0;
            ExpressDeliveryCostFree = deliveryStore?.ExpressCostFree ?? 0;
            ExpressDeliveryTime = deliveryStore?.ExpressDeliveryTime ?? 0;
            
            StandardDeliveryCostFree = deliveryStore?.MinCosts.MinCostForFreeDelivery ?? 0;
            StandardDeliveryCostMin = deliveryStore?.MinCosts.GetMinCost(ReceivingMethod.Delivery, false) ?? 0;
            
            // A missing or unparseable start time leaves both texts empty, which hides the
            // standard subtitle. A parsed value is shown as HH:mm, e.g. 09:00.
            var hasValue = DateTimeOffset.TryParse(deliveryStore?.DeliveryStartTime ?? "", out var dateTimeOffset);
            DeliveryStartDay = hasValue ? dateTimeOffset.GetTodayTomorrowOrDate() : string.Empty;
            DeliveryStartTime = hasValue ? dateTimeOffset.ToString("HH:mm") : string.Empty;
            
            RaisePropertyChanged(nameof(DeliveryTypeMinOrderSumWarningText));
            
            // The new item starts selected when it matches the store already selected in the
            // context.
            var deliveryStoreItemViewModel = deliveryStore == null ? null : new StoreItemViewModel(deliveryStore,
                SelectedReceivingMethodItemViewModelData.SelectedStore?.Store?.Id == deliveryStore.Id);

            // The list is rebuilt with every store unselected, then the chosen one is selected.
            // First always finds it, because deliveryStore comes from the same list.
            DeliveryStores.Clear();
            DeliveryStores.AddRange(stores.Select(x => new StoreItemViewModel(x, false)));
            RaisePropertyChanged(nameof(DeliveryStores));

            if (deliveryStoreItemViewModel != null)
            {
                SelectStore(deliveryStoreItemViewModel);
                DeliveryStores.First(x => x.Store.Id == deliveryStoreItemViewModel.Store.Id).Selected = true;
            }

            // If exactly one type is available, the method is switched to it; that change fires
            // the receiving-method subscription, which may queue another lookup. With both or
            // neither available, the notification is re-raised so the view refreshes.
            if (StandardDeliveryVisible ^ ExpressDeliveryVisible)
            {
                if (StandardDeliveryVisible)
                {
                    ChosenReceivingMethod = ReceivingMethod.Delivery;
                }

                if (ExpressDeliveryVisible)
                {
                    ChosenReceivingMethod = ReceivingMethod.ExpressDelivery;
                }
            }
            else
                RaisePropertyChanged(nameof(ChosenReceivingMethod));
        }

        /// <summary>
        /// Only NoStoreForDelivery sets the no-delivery message. Other errors show the Error state
        /// and leave the validation text as it was. Either way the selected store in the method
        /// item is cleared.
        /// </summary>
        private void SetupDeliveryViewError(DomainError domainError)
        {
            DeliveryCheckState = domainError is NoStoreForDelivery
                ? DeliveryCheckVisualState.NoDelivery
                : DeliveryCheckVisualState.Error;
            
            if(DeliveryCheckState == DeliveryCheckVisualState.NoDelivery)
                AddressValidationText = NoDeliveryMessage;
            
            SelectedReceivingMethodItemViewModelData.SelectStore(null);
        }

        /// <summary>
        /// City and store come from the ecom context's active store, which is selected through a
        /// new item marked as selected.
        /// </summary>
        private void SetDefaultActiveRegionAndStore()
        {
            SelectedCityName = _ecomContext.ActiveStore.City.Name;
            SelectedCityId = _ecomContext.ActiveStore.City.FiasId;
            UpdateStoresAfterChangingCity();
            SelectStore(new StoreItemViewModel(_ecomContext.ActiveStore, true));
        }

        /// <summary>
        /// Fails when the locator gives no position; the caller only uses the failure to trigger
        /// the fallback. Otherwise it applies the city as a non-manual choice with the default
        /// store.
        /// </summary>
        private async Task<Result> TryLocateRegionAtStart(Result<Microsoft.Maui.Devices.Sensors.Location, DomainError> locationResult)
        {
            var cityPosition = await _regionLocator.GetSelectedRegionPosition(locationResult);

            if (!cityPosition.HasValue)
                return Result.Failure("unknown");
            
            SetSelectedCityPosition(cityPosition.Value, manual: false, setDefaultStore: true, emptyAddress: false);

            // The locator decides whether the address must be cleared for the current method; for
            // delivery kinds Save is disabled as well.
            if (_regionLocator.NeedToEmptyAddress(ChosenReceivingMethod))
            {
                Address = string.Empty;
                if (ChosenReceivingMethod.IsDelivery())
                    SaveEnabled = false;
            }

            return Result.Success();
        }

        /// <summary>
        /// Progress is shown only around the geolocation call. On failure the address and delivery
        /// list are cleared and a validation text is shown.
        /// </summary>
        private async Task LocateRegionAndDeliveryAddress()
        {
            State = VisualState.InProgress;
            var addressLocationResult = await _geolocateAddressUseCase.Execute(userRequested: false, accuracy: GeolocationAccuracy.Best);
            State = VisualState.Default;
            
            if (addressLocationResult.IsFailure)
            {
                SaveEnabled = false;
                Address = string.Empty;
                AddressValidationText = AddressValidationErrorText;
                DeliveryStores.Clear();
                RaisePropertyChanged(nameof(DeliveryStores));
                return;
            }
            
            var cityPosition = await _regionLocator.GetSelectedRegionPosition(addressLocationResult);
            
            // With no matching region the city stays as it was, but the address is still checked
            // below.
            if (cityPosition.HasValue)
                SetSelectedCityPosition(cityPosition.Value, manual: false, setDefaultStore: true, emptyAddress: false);
            
            var address = addressLocationResult.Value;
            // An invalid address stops here with the validation text; the address field keeps its
            // previous value.
            if (!address.IsValid)
            {
                SaveEnabled = false;
                AddressValidationText = AddressValidationErrorText;
                return;
            }

            // Updates only SelectedCityPosition from the address RegionGuid; the address context's
            // city is not changed here.
            var city = SelectedReceivingMethodItemViewModelData.AllCities
                .FirstOrDefault(x => x.FiasId == address.RegionGuid.ToString());
            if (city != null)
                SelectedCityPosition = SelectedReceivingMethodItemViewModelData.AllCities.IndexOf(city);
            
            _regionSelectedManually = false;
            // Cleared first so that the assignment in OnAddressSuggestionSelected raises a change
            // even when the line equals the current text.
            Address = string.Empty;
            OnAddressSuggestionSelected(address);
        }

        /// <summary>
        /// Requires a selected method and store in the context, otherwise the null-forgiving reads
        /// throw. If CanChange fails, a snackbar is shown and nothing else happens.
        /// </summary>
        private async Task Save()
        {
            State = VisualState.InProgress;
            var store = _addressContext.SelectedReceivingMethod!.SelectedStore!.Store;
            var receivingMethod = _addressContext.SelectedReceivingMethod.ReceivingMethod;
            var saveResult = await _ecomContext.CanChange(store, receivingMethod);
            
            if (saveResult.IsFailure)
            {
                State = VisualState.Default;
                _infoMessageService.ShowSnackbar("Не удалось сменить магазин", SnackbarImage.Error);
                return;
            }
            
            // True leaves the screen open and hands the decision to the popup. False applies the
            // change directly, then closes on success or shows the error text in a snackbar.
            if (saveResult.Value)
            {
                OpenPopupChangeCartItemsCommand.Trigger(new ChangeCartItemsPopupViewModel.Parameter(
                    ChosenReceivingMethod,
                    _regionSelectedManually,
                    _isFirstTimeAddressSelection,
                    _lastSelectedAddressModel,
                    _parameter.ProductOffer));
            }
            else
            {
                var result = await _addressChanger.Change(store, receivingMethod,
                    _regionSelectedManually, _isFirstTimeAddressSelection, _parameter.ProductOffer, _lastSelectedAddressModel);
                if (result.IsFailure)
                    _infoMessageService.ShowSnackbar(result.Error, SnackbarImage.Error);
                else
                    CloseCommand.Trigger();
            }
            // Reached after both branches, so State is reset even when the popup was opened or the
            // change failed.
            State = VisualState.Default;
        }
    }
}
