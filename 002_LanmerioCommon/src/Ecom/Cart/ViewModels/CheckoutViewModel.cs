/*
 * Drives the checkout screen: it loads order data for the receiving method held in the shared ecom
 * context and shows the recipient, address, date slot, payment method, promo code and
 * loyalty-points inputs, then sends the finished order. LoadData fetches the checkout data and
 * retries without the promo code or without stamps on specific errors, then fills prices, payment
 * methods, date slots and bonus states. Commit checks the inputs, builds the commit request and
 * routes the result to the success screen, the payment page or an error state. Navigation leaves
 * the class through Rx subjects and UICommand triggers that the view subscribes to. Start has to
 * run first, because it wires the commit pipeline and the property observers and does the first
 * load. The promo code and points-payment sections exclude each other, and both feed
 * UpdateTotalPrice, which recomputes the totals and the pay button text.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Addresses;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Controls.Accordion;
using Lanmerio.Common.Drive;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.Cart.Enums;
using Lanmerio.Common.Ecom.Cart.Errors;
using Lanmerio.Common.Ecom.Cart.ViewModels.Replacements;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Drive;
using Lanmerio.Common.Ecom.ErrorProducts;
using Lanmerio.Common.Ecom.Replacements;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Lanmerio.Common.PersonalCabinet.Interactors;
using Unit = System.Reactive.Unit;
namespace Lanmerio.Common.Ecom.Cart.ViewModels;

/// <summary>
/// The screen view model behind checkout. Its constructor does no I/O; all server data arrives
/// through LoadData, which Start calls.
/// </summary>
[RequiresAuthorization]
public sealed class CheckoutViewModel : ScreenViewModel, IYandexMetricaScreenViewModel
{
    /// <summary>
    /// Navigation input for the screen. DiscardStamps seeds the view model's own DiscardStamps
    /// flag. DeliveryWeightViewModelParameter drives the delivery info icon and
    /// OnDeliveryInfoClicked, and when it is null both stay inactive.
    /// </summary>
    public class Parameter
    {
        public bool HasAlcohol { get; }

        public bool DiscardStamps { get; }

        public DeliveryWeightViewModel.Parameter? DeliveryWeightViewModelParameter { get; }

        public Parameter(
            bool hasAlcohol,
            bool discardStamps,
            DeliveryWeightViewModel.Parameter? deliveryWeightViewModelParameter)
        {
            HasAlcohol = hasAlcohol;
            DiscardStamps = discardStamps;
            DeliveryWeightViewModelParameter = deliveryWeightViewModelParameter;
        }
    }

    /// <summary>
    /// Public length limits for the bound inputs; nothing in this class enforces them.
    /// </summary>
    public const int InputMaxLength = 30;

    public const int CommentInputMaxLength = 200;

    private readonly ILogService _logService;

    /// <summary>
    /// Not readonly because Commit rebuilds it with the standard delivery weight when an express
    /// order falls back to planned delivery.
    /// </summary>
    private Parameter _parameter;
    private readonly IEcomContext _ecomContext;
    private readonly IUserContext _userContext;
    private readonly IUserAddressService _userAddressService;
    private readonly IAdminContext _adminContext;
    private readonly IInfoMessageService _infoMessageService;
    private readonly DefaultErrorTranslator _errorTranslator;
    private readonly CheckoutService _checkoutService;
    private readonly Cart _cart;
    private readonly IStoreService _storeService;
    private readonly ProfileInteractor _profileInteractor;
    private readonly ICarsRepository _carsRepository;
    private readonly IEcomImageLinkProvider _ecomImageLinkProvider;
    private readonly PaymentUrlHelper _paymentUrlHelper;
    private readonly IDataBroker _dataBroker;
    
    /// <summary>
    /// Shared validation texts. The property setters and Commit both assign them, so the on-screen
    /// error wording stays the same whichever path detects the problem.
    /// </summary>
    private const string FieldRequiredText = "Обязательное поле";
    private const string FieldIncorrectText = "Проверьте формат поля";
    private const string FieldNotFilledText = "Поле не заполнено полностью";
    private const string PaymentMethodRequiredText = "Необходимо выбрать способ оплаты";

    /// <summary>
    /// Stores the dependencies, routes the back press to SaveAddressData and splits the cart into
    /// regular and reserved item lists. Subscriptions that need the screen alive are set up later,
    /// in Start.
    /// </summary>
    public CheckoutViewModel(
        Parameter parameter,
        IEcomContext ecomContext,
        IUserContext userContext,
        IAdminContext adminContext,
        CheckoutService checkoutService,
        IDataBroker dataBroker,
        Cart cart,
        DefaultErrorTranslator errorTranslator,
        IInfoMessageService infoMessageService,
        ILogService logService,
        ProfileInteractor profileInteractor,
        IStoreService storeService,
        ICarsRepository carsRepository,
        Func<ProductOffer, CartItemViewModel> itemFactory,
        IEcomImageLinkProvider ecomImageLinkProvider,
        IUserAddressService userAddressService,
        PaymentUrlHelper paymentUrlFactory)
    {
        _parameter = parameter;
        _ecomContext = ecomContext;
        _userContext = userContext;
        _adminContext = adminContext;
        _infoMessageService = infoMessageService;
        _checkoutService = checkoutService;
        _cart = cart;
        _errorTranslator = errorTranslator;
        _logService = logService;
        _storeService = storeService;
        _profileInteractor = profileInteractor;
        _carsRepository = carsRepository;
        _ecomImageLinkProvider = ecomImageLinkProvider;
        _userAddressService = userAddressService;
        _paymentUrlHelper = paymentUrlFactory;
        _dataBroker = dataBroker;

        // A back press first writes the entered address details into the ecom context and only
        // then pops the page, so edits to porch, floor, flat, intercom and comment survive leaving
        // checkout.
        _onBackPressed.Subscribe(_ => SaveAddressData()).AddTo(CloseDisposable);

        // Non-adult cart items go to Items. Each row view model comes from the injected factory
        // and is registered with CloseDisposable, so it is disposed together with the screen.
        Items = new ObservableRangeCollection<CartItemViewModel>(_cart.Items
            .Where(item => !item.IsAdult)
            .Select(p => itemFactory(p).AddTo(CloseDisposable)));

        // Adult items make up the reserved list, which is paid at the store counter, as
        // ReservedWarningText says. A cart with only adult items leaves Items empty, which
        // LoadData uses to pick the item-count label.
        ItemsReserved = new ObservableRangeCollection<CartItemViewModel>(_cart.Items
            .Where(item => item.IsAdult)
            .Select(p => itemFactory(p).AddTo(CloseDisposable)));

        DiscountItems = new ObservableRangeCollection<DiscountItemViewModel>();

        // Goes through the DiscardStamps property so the initial value raises a change
        // notification. LoadData may later switch it off when the loyalty service cannot be
        // reached.
        DiscardStamps = parameter.DiscardStamps;
    }

    public string PorchPlaceholder { get; } = "Подъезд";

    public string FloorPlaceholder { get; } = "Этаж";

    public string FlatPlaceholder { get; } = "Квартира/Офис";

    public string IntercomPlaceholder { get; } = "Код домофона";

    public string CommentPlaceholder { get; } = "Комментарий к заказу";

    public string DriveHeaderText { get; } = "Автомобиль";

    public string DriveCarAddText { get; } = "Добавить автомобиль";

    public string ReceiverHeaderText { get; } = "Информация о получателе";

    public string CustomReceiverText { get; } = "Получать заказ буду не я";

    public string NamePlaceholder { get; } = "Имя";

    public string PhonePlaceholder { get; } = "Телефон";

    public string CustomNamePlaceholder { get; } = "Имя *";

    public string CustomPhonePlaceholder { get; } = "Телефон *";

    public string EmailPlaceholder { get; } = "E-mail *";

    public string PaymentHeaderText { get; } = "Способ оплаты";

    public string ProductsTitle = "Товары";

    public string ReservedProductsTitle = "Резерв в магазине";

    /// <summary>
    /// The instance normally stays the same: LoadData replaces its contents with ReplaceRange, and
    /// the setter only notifies when a different collection object is assigned.
    /// </summary>
    private ObservableRangeCollection<PaymentMethodItemViewModel> _paymentMethodItemViewModels = new();

    /// <summary>
    /// LoadData rebuilds its list from the active store's replacements on every load but puts the
    /// previously selected item back.
    /// </summary>
    public ReplacementsViewModel ReplacementsViewModel { get; } = new();

    /// <summary>
    /// Remembers which operation Retry should repeat. LoadData failures set GetData and payment
    /// failures set Commit; before any failure the field holds the default, GetData.
    /// </summary>
    private enum RetryAction
    {
        GetData,
        Commit
    }

    /// <summary>
    /// Default shows the form, InProgress the loader and Error the error page filled from
    /// ErrorTitle, ErrorMessage and ErrorButtonTitle.
    /// </summary>
    public enum VisualState
    {
        Default,
        InProgress,
        Error
    }

    private bool _tabBarVisible;

    /// <summary>
    /// Setter only notifies on a real change. Nothing in this class assigns it.
    /// </summary>
    public override bool TabBarVisible
    {
        get => _tabBarVisible;
        protected set
        {
            if (_tabBarVisible == value)
                return;

            _tabBarVisible = value;
            RaisePropertyChanged();
        }
    }

    private VisualState _visualState;

    public VisualState State
    {
        get => _visualState;
        private set
        {
            if (_visualState == value)
                return;

            _visualState = value;
            RaisePropertyChanged();
        }
    }


    /// <summary>
    /// The last successful checkout response. Commit passes it to the order analytics, and LoadData
    /// overwrites it on each successful fetch.
    /// </summary>
    private Lanmerio.Common.Ecom.DTO.CheckoutDto? _checkoutData;


    private string _title = "Оформление заказа";

    public string Title
    {
        get => _title;
        private set
        {
            if (string.Equals(_title, value, StringComparison.Ordinal))
                return;

            _title = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Header for the address block, chosen from the current receiving method. Any value outside
    /// the five listed throws, so a new receiving method needs a branch here and in
    /// ReceivingTypeText.
    /// </summary>
    public string DeliveryHeaderText => ReceivingMethod switch
    {
        ReceivingMethod.RegionDefault => "Адрес Доставки",
        ReceivingMethod.ExpressDelivery => "Адрес Доставки",
        ReceivingMethod.Delivery => "Адрес Доставки",
        ReceivingMethod.Pickup => "Магазин для самовывоза",
        ReceivingMethod.CarPickup => "Информация об Авто",
        _ => throw new NotImplementedException()
    };

    /// <summary>
    /// Recomputed on every read from the context; Commit raises ReceivingMethod explicitly when it
    /// changes the method.
    /// </summary>
    public bool IsDriveInfoViewVisible => ReceivingMethod is ReceivingMethod.CarPickup;

    private bool _isDeliveryInfoIconVisible;

    public bool IsDeliveryInfoIconVisible
    {
        get => _isDeliveryInfoIconVisible;
        private set
        {
            if (_isDeliveryInfoIconVisible == value)
                return;

            _isDeliveryInfoIconVisible = value;
            RaisePropertyChanged();
        }
    }

    private bool _isDeliveryInfoTitleVisible;

    public bool IsDeliveryInfoTitleVisible
    {
        get => _isDeliveryInfoTitleVisible;
        private set
        {
            if (_isDeliveryInfoTitleVisible == value)
                return;

            _isDeliveryInfoTitleVisible = value;
            RaisePropertyChanged();
        }
    }


    public string DeliveryInfoTitle => "Информация о доставке";

    private string _deliveryinfoText = string.Empty;

    public string DeliveryInfoText
    {
        get => _deliveryinfoText;
        private set
        {
            if (string.Equals(_deliveryinfoText, value, StringComparison.Ordinal))
                return;

            _deliveryinfoText = value;
            RaisePropertyChanged();
        }
    }

    public string DriveZoneInfo => "Заезжайте на парковку в зону выдачи \"АШАН АВТО\" согласно схеме, указанной в вашем заказе";
    
    public string DriveZoneTitle => "Информация об Авто";

    
    /// <summary>
    /// AddressPlaceholder, DateHeaderText and DatePlaceholder split on IsDelivery(), so all methods
    /// counted as delivery share the delivery wording and every other method gets the store
    /// wording.
    /// </summary>
    public string AddressPlaceholder => ReceivingMethod.IsDelivery() ? "Улица, дом" : "Адрес магазина";


    public string DateHeaderText => ReceivingMethod.IsDelivery() ? "Дата и время доставки" : "Когда можно забрать";

    public string DatePlaceholder => ReceivingMethod.IsDelivery() ? "Дата доставки" : "Дата получения";

    public string PromocodeErrorTitle => "Указан некорректный промокод";
    
    public string PromocodeAlertOkButton => "Закрыть";
    
    public string PromocodeButtonOk => "ОК";
    
    public string PromocodeButtonCancel => "Отмена";

    public string TotalInCartTitle { get; } = "Товары в заказе";

    public string TotalReservedTitle { get; } = "Резерв в магазине";


    private bool _isInLoyalty;

    public bool IsInLoyalty 
    {
        get => _isInLoyalty;
        private set
        {
            if (_isInLoyalty == value)
                return;

            _isInLoyalty = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Falls back to false when the app config or its stamps section is missing, so without config
    /// the plain points informer is shown.
    /// </summary>
    private bool StampsEnabled
    {
        get => _adminContext.AppConfig?.StampsConfig?.ShowStampsToCurrentUser ?? false;
    }

    /// <summary>
    /// Picks the informer text: the version with stamps and two links when stamps are enabled for
    /// the user, otherwise the single loyalty-rules link.
    /// </summary>
    public LinkedText LoyaltyInformerText
    {
        get
        {
            if (!StampsEnabled)
                return PointsInformerText;
            return PointsAndStampsInformerText;
        }
    }

    /// <summary>
    /// Builds a new LinkedText on every read. The {0} slot is filled with the highlighted phrase,
    /// which opens the loyalty rules page.
    /// </summary>
    private LinkedText PointsInformerText
    {
        get =>
            new("За данный заказ вам будут начислены баллы согласно правилам {0}",
                "программы лояльности", ShowLoyaltyRules);
    }

    /// <summary>
    /// Two placeholders paired by position: {0} with the first phrase and the stamps-rules action,
    /// {1} with the second phrase and the loyalty-rules action. Both arrays have to keep the same
    /// order.
    /// </summary>
    private LinkedText PointsAndStampsInformerText
    {
        get =>
            new("За данный заказ вам будут начислены баллы и {0} согласно правилам {1}", new string[]
                {
                    "марки", "программы лояльности"
                },
                new Action[] { ShowStampsRules, ShowLoyaltyRules });
    }

    public string EmailBillInfoText => "На указанный email придет квитанция об оплате";

    public string SaveNewEmailText => "Сохранить новый e-mail";

    public string TotalDiscountTitle { get;} = "Скидка";

    public string PromocodeDiscountTitle { get; } = "Промокод";

    public string PromocodeEditTextHint => "Укажите промокод";

    public ObservableRangeCollection<PaymentMethodItemViewModel> PaymentMethodItemViewModels
    {
        get => _paymentMethodItemViewModels;
        private set
        {
            if (Equals(_paymentMethodItemViewModels, value))
                return;

            _paymentMethodItemViewModels = value;
            RaisePropertyChanged();
        }
    }

    public ObservableRangeCollection<CartItemViewModel> Items { get; }

    public ObservableRangeCollection<CartItemViewModel> ItemsReserved { get; }

    public ObservableRangeCollection<DiscountItemViewModel> DiscountItems { get; }

    public bool HasDiscountItems => DiscountItems.Any();
    
    private string _paymentMethodError = string.Empty;
    public string PaymentMethodError
    {
        get => _paymentMethodError;
        private set
        {
            if (string.Equals(_paymentMethodError, value, StringComparison.Ordinal))
                return;

            _paymentMethodError = value;
            RaisePropertyChanged();
        }
    }

    private bool _isPaymentMethodSelected;

    /// <summary>
    /// Besides notifying, the setter keeps PaymentMethodError in step: true clears the error and
    /// false shows the required-method text. As the field starts false and the setter exits on
    /// equal values, the error first appears only after a reset from true or when Commit sets it
    /// directly.
    /// </summary>
    public bool IsPaymentMethodSelected
    {
        get => _isPaymentMethodSelected;
        private set
        {
            if (_isPaymentMethodSelected == value)
                return;

            _isPaymentMethodSelected = value;
            RaisePropertyChanged();
            PaymentMethodError = value ? string.Empty : PaymentMethodRequiredText;
            RaisePropertyChanged(nameof(PaymentButtonEnabled));
        }
    }

    private string _totalHeaderText = "Итого";

    public string TotalHeaderText
    {
        get => _totalHeaderText;
        private set
        {
            if (string.Equals(_totalHeaderText, value, StringComparison.Ordinal))
                return;

            _totalHeaderText = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Label for the delivery price row; it repeats the receiving-method name and falls back to an
    /// empty string.
    /// </summary>
    public string PriceText => ReceivingTypeText ?? "";

    /// <summary>
    /// RegionDefault is labelled the same as Pickup. Any value outside the five listed throws
    /// ArgumentOutOfRangeException when PriceText is read.
    /// </summary>
    private string? ReceivingTypeText =>
        ReceivingMethod switch
        {
            ReceivingMethod.RegionDefault => "Самовывоз",
            ReceivingMethod.ExpressDelivery => "Экспресс-доставка",
            ReceivingMethod.Delivery => "Доставка",
            ReceivingMethod.Pickup => "Самовывоз",
            ReceivingMethod.CarPickup => "Авто",
            _ => throw new ArgumentOutOfRangeException()
        };

    private string _totalOrderPriceText = "Сумма заказа";

    public string TotalOrderPriceText
    {
        get => _totalOrderPriceText;
        private set
        {
            if (string.Equals(_totalOrderPriceText, value, StringComparison.Ordinal))
                return;

            _totalOrderPriceText = value;
            RaisePropertyChanged();
        }
    }

    private string _totalPriceText = "Общая стоимость";

    public string TotalPriceText
    {
        get => _totalPriceText;
        private set
        {
            if (string.Equals(_totalPriceText, value, StringComparison.Ordinal))
                return;

            _totalPriceText = value;
            RaisePropertyChanged();
        }
    }

    private string _errorTitle = "Упс! Что-то пошло не так.";

    public string ErrorTitle
    {
        get => _errorTitle;
        private set
        {
            if (string.Equals(_errorTitle, value, StringComparison.Ordinal))
                return;

            _errorTitle = value;
            RaisePropertyChanged();
        }
    }

    private string _errorMessage = "Небольшие технические проблемы,\nпопробуйте обновить экран.";

    public string ErrorMessage
    {
        get => _errorMessage;
        private set
        {
            if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
                return;

            _errorMessage = value;
            RaisePropertyChanged();
        }
    }

    private string _errorButtonTitle = "Повторить";

    public string ErrorButtonTitle
    {
        get => _errorButtonTitle;
        private set
        {
            if (string.Equals(_errorButtonTitle, value, StringComparison.Ordinal))
                return;

            _errorButtonTitle = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Both reserved-split totals are formatted with two decimals in the current culture's currency
    /// format from values set by LoadData, which raises their notifications after updating.
    /// </summary>
    public string TotalInCartOrderPrice => $"{_totalCartItemsPriceValue:C2}";

    public string TotalReservedOrderPrice => $"{_totalReservedItemsPriceValue:C2}";

    public bool IsAdultWarningVisible
    {
        get => _isAdultWarningVisible;
        private set
        {
            if (_isAdultWarningVisible == value)
                return;
            _isAdultWarningVisible = value;
            RaisePropertyChanged();
        }
    }

    public string ReservedWarningText => "Зарезервированные товары необходимо оплатить внутри магазина на кассе пункта выдачи";

    public string DeliveryToDoorText => "Оставить у двери";

    /// <summary>
    /// The expandable summary is hidden only when there is nothing to expand: no split between cart
    /// and reserved items, no product discount and no promo code discount.
    /// </summary>
    public bool ExpandableHidden => !CanExpand && !HasDiscount && !HasPromocodeDiscount;
    
    /// <summary>
    /// Expanding is allowed only when the cart holds both adult and non-adult items, because only
    /// then do the two subtotals differ from the grand total.
    /// </summary>
    public bool CanExpand => AreReservedItemsExists && AreInCartItemsExists;

    private bool _deliveryToDoor;

    private bool _hasDeliveryToDoor;

    private bool _isExpanded;

    private bool _isAdultWarningVisible;

    private bool _isPhoneEditable;

    private string _street = string.Empty;
    
    private string _porch = string.Empty;

    private string _floor = string.Empty;

    private string _flat = string.Empty;

    private string _intercom = string.Empty;

    private string _driveCarNumber = string.Empty;

    private string _driveCarDescription = string.Empty;

    private bool _carAvailable;

    public bool HasDeliveryToDoor
    {
        get => _hasDeliveryToDoor;
        set
        {
            if (_hasDeliveryToDoor == value)
                return;

            _hasDeliveryToDoor = value;
            RaisePropertyChanged();
        }
    }

    public bool DeliveryToDoor
    {
        get => _deliveryToDoor;
        set
        {
            if (_deliveryToDoor == value)
                return;

            _deliveryToDoor = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Both flags scan the cart on each read instead of using the split collections built in the
    /// constructor.
    /// </summary>
    public bool AreReservedItemsExists => _cart.Items.Any(item => item.IsAdult);

    public bool AreInCartItemsExists => _cart.Items.Any(item => !item.IsAdult);

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            if (_isExpanded == value)
                return;

            _isExpanded = value;
            RaisePropertyChanged();
        }
    }

    public string Street
    {
        get => _street;
        private set
        {
            if (string.Equals(_street, value, StringComparison.Ordinal))
                return;

            _street = value;
            RaisePropertyChanged();
        }
    }

    public string Porch
    {
        get => _porch;
        private set
        {
            if (string.Equals(_porch, value, StringComparison.Ordinal))
                return;

            _porch = value;
            RaisePropertyChanged();
        }
    }

    public string Floor
    {
        get => _floor;
        private set
        {
            if (string.Equals(_floor, value, StringComparison.Ordinal))
                return;

            _floor = value;
            RaisePropertyChanged();
        }
    }

    public string Flat
    {
        get => _flat;
        private set
        {
            if (string.Equals(_flat, value, StringComparison.Ordinal))
                return;

            _flat = value;
            RaisePropertyChanged();
        }
    }

    public string Intercom
    {
        get => _intercom;
        private set
        {
            if (string.Equals(_intercom, value, StringComparison.Ordinal))
                return;

            _intercom = value;
            RaisePropertyChanged();
        }
    }

    private string? _comment;

    public string? Comment
    {
        get => _comment;
        set
        {
            if (string.Equals(_comment, value, StringComparison.Ordinal))
                return;

            _comment = value;
            RaisePropertyChanged();
        }
    }

    public string DriveCarNumber
    {
        get => _driveCarNumber;
        private set
        {
            if (string.Equals(_driveCarNumber, value, StringComparison.Ordinal))
                return;

            _driveCarNumber = value;
            RaisePropertyChanged();
        }
    }

    public string DriveCarDescription
    {
        get => _driveCarDescription;
        private set
        {
            if (string.Equals(_driveCarDescription, value, StringComparison.Ordinal))
                return;

            _driveCarDescription = value;
            RaisePropertyChanged();
        }
    }

    public bool CarAvailable
    {
        get => _carAvailable;
        private set
        {
            if (_carAvailable == value)
                return;

            _carAvailable = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Date and slot choices from the last load, mapped from either the delivery or the pickup
    /// info. OnSelectDeliveryClicked marks the selection in it before handing it to the picker.
    /// </summary>
    private List<DeliveryDateItemViewModel> _dates = new();

    private string _selectedDeliveryDate = string.Empty;

    /// <summary>
    /// Changing the shown date also raises IsDeliveryValid and PaymentButtonEnabled, whose getters
    /// refresh DeliveryError and the button state as a side effect.
    /// </summary>
    public string SelectedDeliveryDate
    {
        get => _selectedDeliveryDate;
        set
        {
            if (string.Equals(_selectedDeliveryDate, value, StringComparison.Ordinal))
                return;

            _selectedDeliveryDate = value;
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(IsDeliveryValid));
            RaisePropertyChanged(nameof(PaymentButtonEnabled));
        }
    }

    private string _deliveryError = string.Empty;
    public string DeliveryError
    {
        get => _deliveryError;
        private set
        {
            if (string.Equals(_deliveryError, value, StringComparison.Ordinal))
                return;

            _deliveryError = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Express delivery never needs a slot, so it is always valid and leaves DeliveryError
    /// untouched. For other methods the getter writes DeliveryError when read: a blank
    /// SelectedDeliveryDate shows the required-field text and any text clears it.
    /// </summary>
    public bool IsDeliveryValid
    {
        get
        {
            if (_ecomContext.ReceivingMethod == ReceivingMethod.ExpressDelivery)
                return true;
            
            var isValid = !string.IsNullOrWhiteSpace(SelectedDeliveryDate);
            DeliveryError = isValid ? string.Empty : FieldRequiredText;
            return isValid;
        }
    }

    private bool _customRecipient;

    /// <summary>
    /// Switching to another recipient hides the save-new-email option, since the email then belongs
    /// to that person. Start listens to this property to refill the profile data when it is
    /// switched back.
    /// </summary>
    public bool CustomRecipient
    {
        get => _customRecipient;
        set
        {
            if (_customRecipient == value)
                return;

            _customRecipient = value;
            RaisePropertyChanged();
            if (_customRecipient)
            {
                IsSaveNewEmailVisible = false;
            }

            RaisePropertyChanged(nameof(IsNameValid));
            RaisePropertyChanged(nameof(PaymentButtonEnabled));
        }
    }

    private string _name = string.Empty;

    public string Name
    {
        get => _name;
        set
        {
            if (string.Equals(_name, value, StringComparison.Ordinal))
                return;

            _name = value;
            RaisePropertyChanged();
            if (CustomRecipient)
            {
                IsNameValid = AuthValidationHelper.IsValidFirstName(_customName);
            }
            else
            {
                IsNameValid = false;
            }
            RaisePropertyChanged(nameof(IsNameValid));
            RaisePropertyChanged(nameof(PaymentButtonEnabled));
        }
    }

    private string _customName = string.Empty;

    /// <summary>
    /// Validation and the error text are handled in SetCustomName, which LoadData also calls to
    /// recheck the stored value after each load.
    /// </summary>
    public string CustomName
    {
        get => _customName;
        set
        {
            if (string.Equals(_customName, value, StringComparison.Ordinal))
                return;

            SetCustomName(value);

            RaisePropertyChanged();
        }
    }

    private string _customNameError = string.Empty;

    public string CustomNameError
    {
        get => _customNameError;
        private set
        {
            if (string.Equals(_customNameError, value, StringComparison.Ordinal))
                return;

            _customNameError = value;
            RaisePropertyChanged();
        }
    }

    private bool _isNameValid;
    /// <summary>
    /// Public setter; SetCustomName assigns it and also raises its notification a second time,
    /// which is harmless because the setter skips equal values.
    /// </summary>
    public bool IsNameValid
    {
        get => _isNameValid;
        set
        {
            if (_isNameValid == value)
                return;
            _isNameValid = value;
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(PaymentButtonEnabled));
        }
    }

    private string _phone = string.Empty;

    public string Phone
    {
        get => _phone;
        set
        {
            if (string.Equals(_phone, value, StringComparison.Ordinal))
                return;

            _phone = value;
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(IsPhoneFilled));
            RaisePropertyChanged(nameof(PaymentButtonEnabled));
        }
    }

    private string _customPhone = string.Empty;

    /// <summary>
    /// The phone error has three outcomes: empty text shows the required message, text whose mask
    /// is not complete shows the not-filled message, and a filled mask clears it. Example: "+7 (9"
    /// with IsPhoneFilled false gives the not-filled message.
    /// </summary>
    public string CustomPhone
    {
        get => _customPhone;
        set
        {
            if (string.Equals(_customPhone, value, StringComparison.Ordinal))
                return;

            _customPhone = value;
            RaisePropertyChanged();
            // Reads IsPhoneFilled as it is at this moment; IsPhoneFilled has its own setter that
            // recomputes the same error once it changes.
            CustomPhoneError = string.IsNullOrWhiteSpace(value)
                ? FieldRequiredText
                : !IsPhoneFilled
                    ? FieldNotFilledText
                    : string.Empty;
            RaisePropertyChanged(nameof(IsPhoneFilled));
            RaisePropertyChanged(nameof(PaymentButtonEnabled));
        }
    }

    public string PhoneMask => PersonalCabinetConstants.PhoneMask;

    private string _customPhoneError = string.Empty;

    public string CustomPhoneError
    {
        get => _customPhoneError;
        private set
        {
            if (string.Equals(_customPhoneError, value, StringComparison.Ordinal))
                return;

            _customPhoneError = value;
            RaisePropertyChanged();
        }
    }

    private bool _isPhoneFilled;

    /// <summary>
    /// This class only reads this flag, so the completeness of the masked phone comes from outside.
    /// Each change recomputes CustomPhoneError from the current custom phone.
    /// </summary>
    public bool IsPhoneFilled
    {
        get => _isPhoneFilled;
        set
        {
            if (_isPhoneFilled == value)
                return;

            _isPhoneFilled = value;
            RaisePropertyChanged();

            CustomPhoneError = string.IsNullOrWhiteSpace(_customPhone)
                ? FieldRequiredText
                : !value
                    ? FieldNotFilledText
                    : string.Empty;

            RaisePropertyChanged(nameof(PaymentButtonEnabled));
        }
    }

    public bool IsPhoneEditable
    {
        get => _isPhoneEditable;
        private set
        {
            if (_isPhoneEditable == value)
                return;

            _isPhoneEditable = value;
            RaisePropertyChanged();
        }
    }

    private string _totalItemsPriceText = string.Empty;

    public string TotalItemsPriceText
    {
        get => _totalItemsPriceText;
        private set
        {
            if (string.Equals(_totalItemsPriceText, value, StringComparison.Ordinal))
                return;

            _totalItemsPriceText = value;
            RaisePropertyChanged();
        }
    }

    private string _totalItemsCountText = string.Empty;

    public string TotalItemsCountText
    {
        get => _totalItemsCountText;
        private set
        {
            if (string.Equals(_totalItemsCountText, value, StringComparison.Ordinal))
                return;

            _totalItemsCountText = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Sum of regular and reserved item prices from the last summary, formatted with two decimals.
    /// </summary>
    public string TotalItemsPrice => $"{_totalItemsPriceValue:C2}";

    /// <summary>
    /// Only product discounts that are not tied to a promo code count here, as computed by
    /// GetTotalDiscountValue; the promo code discount has its own row.
    /// </summary>
    public bool HasDiscount => _totalDiscountValue > 0;

    public string TotalDiscount => $"-{_totalDiscountValue:C2}";

    public bool HasPromocodeDiscount => _promocodeDiscountValue > 0;

    public string PromocodeDiscount => $"-{_promocodeDiscountValue:C2}";

    private string _deliveryPriceText = string.Empty;

    public string DeliveryPrice
    {
        get => _deliveryPriceText;
        private set
        {
            if (string.Equals(_deliveryPriceText, value, StringComparison.Ordinal))
                return;

            _deliveryPriceText = value;
            RaisePropertyChanged();
        }
    }

    private string _oldDeliveryPrice = string.Empty;

    public string OldDeliveryPrice
    {
        get => _oldDeliveryPrice;
        private set
        {
            if (string.Equals(_oldDeliveryPrice, value, StringComparison.Ordinal))
                return;

            _oldDeliveryPrice = value;
            RaisePropertyChanged();
        }
    }

    private bool _isOldDeliveryPriceVisible;

    public bool IsOldDeliveryPriceVisible
    {
        get => _isOldDeliveryPriceVisible;
        private set
        {
            if (_isOldDeliveryPriceVisible == value)
                return;

            _isOldDeliveryPriceVisible = value;
            RaisePropertyChanged();
        }
    }

    private string _totalOrderPrice = string.Empty;

    public string TotalOrderPrice
    {
        get => _totalOrderPrice;
        private set
        {
            if (string.Equals(_totalOrderPrice, value, StringComparison.Ordinal))
                return;

            _totalOrderPrice = value;
            RaisePropertyChanged();
        }
    }

    private string _totalPrice = string.Empty;

    public string TotalPrice
    {
        get => _totalPrice;
        private set
        {
            if (string.Equals(_totalPrice, value, StringComparison.Ordinal))
                return;

            _totalPrice = value;
            RaisePropertyChanged();
        }
    }

    private string _paymentButtonText = string.Empty;

    public string PaymentButtonText
    {
        get => _paymentButtonText;
        private set
        {
            if (string.Equals(_paymentButtonText, value, StringComparison.Ordinal))
                return;

            _paymentButtonText = value;
            RaisePropertyChanged();
        }
    }

    private bool _isSaveNewEmail;

    public bool IsSaveNewEmail
    {
        get => _isSaveNewEmail;
        set
        {
            if (_isSaveNewEmail == value)
                return;

            _isSaveNewEmail = value;
            RaisePropertyChanged();
        }
    }

    private bool _isSaveNewEmailVisible;

    public bool IsSaveNewEmailVisible
    {
        get => _isSaveNewEmailVisible;
        private set
        {
            if (_isSaveNewEmailVisible == value)
                return;

            _isSaveNewEmailVisible = value;
            RaisePropertyChanged();
        }
    }

    private bool _discardStamps;

    /// <summary>
    /// Sent with every data request and with the commit. It starts from the navigation parameter
    /// and is switched off after the no-connection popup, after which stamps stay kept for the rest
    /// of the screen's life.
    /// </summary>
    public bool DiscardStamps
    {
        get => _discardStamps;
        private set
        {
            if (_discardStamps == value)
                return;

            _discardStamps = value;
            RaisePropertyChanged();
        }
    }

    private bool _gotNoComarchError;
    /// <summary>
    /// Once true, UpdateBonuses skips the points request and treats it as a no-connection failure.
    /// Nothing in this class sets it back to false, so later reloads keep that behaviour.
    /// </summary>
    private bool GotNoComarchError
    {
        get => _gotNoComarchError;
        set
        {
            if (_gotNoComarchError == value)
                return;

            _gotNoComarchError = value;
            RaisePropertyChanged();
        }
    }

    private bool _bonusesEnabled;

    /// <summary>
    /// True when stamps are not discarded and at least one of the promo code or points sections is
    /// enabled; computed at the end of UpdateBonuses.
    /// </summary>
    public bool BonusesEnabled
    {
        get => _bonusesEnabled;
        private set
        {
            if (_bonusesEnabled == value)
                return;

            _bonusesEnabled = value;
            RaisePropertyChanged();
        }
    }

    public string BonusesTitle => "Дополнительная выгода";

    private bool _onlyOneMechanicInformerVisible;

    public bool OnlyOneMechanicInformerVisible
    {
        get => _onlyOneMechanicInformerVisible;
        private set
        {
            if (_onlyOneMechanicInformerVisible == value)
                return;

            _onlyOneMechanicInformerVisible = value;
            RaisePropertyChanged();
        }
    }

    private LinkedText? _onlyOneMechanicInformer;

    public LinkedText? OnlyOneMechanicInformer
    {
        get => _onlyOneMechanicInformer;
        private set
        {
            if (Equals(_onlyOneMechanicInformer, value))
                return;

            _onlyOneMechanicInformer = value;
            RaisePropertyChanged();
        }
    }

    private AccordionElementState _promocodeState = AccordionElementState.Gone;

    /// <summary>
    /// The promo code section state. Becoming Active closes an active points section, and leaving
    /// Active clears the entered code and reloads if a promo discount was applied.
    /// </summary>
    public AccordionElementState PromocodeState
    {
        get => _promocodeState;
        private set
        {
            if (_promocodeState == value)
            {
                return;
            }

            // Promo code and points payment are mutually exclusive; OnPointsPaymentRemove puts
            // points back to Inactive at full value and recomputes the totals.
            if (value == AccordionElementState.Active && _pointsPaymentState == AccordionElementState.Active)
            {
                OnPointsPaymentRemove();
            }

            if (value != AccordionElementState.Active)
            {
                // HasPromocodeDiscount is read before the reset because the reload below is only
                // needed when the discount currently in the prices has to be removed.
                var hasPromocodeDiscount = HasPromocodeDiscount;
                // The reset runs before _promocodeState is assigned. The reload started next
                // builds its request synchronously while the old Active state is still in place,
                // so it sends the now empty PromocodeValue rather than the old code.
                PromocodeResetState();
                if (hasPromocodeDiscount)
                {
                    LoadData(true).SafeFireAndForget();
                }
            }
            
            _promocodeState = value;
            
            RaisePropertyChanged();
        }
    }

    private string _promocodeValue = string.Empty;

    public string PromocodeValue
    {
        get => _promocodeValue;
        private set
        {
            if (string.Equals(_promocodeValue, value, StringComparison.Ordinal))
                return;

            _promocodeValue = value;
            RaisePropertyChanged();
        }
    }

    private string _promocodeInfo = string.Empty;

    public string PromocodeInfo
    {
        get => _promocodeInfo;
        private set
        {
            if (string.Equals(_promocodeInfo, value, StringComparison.Ordinal))
                return;

            _promocodeInfo = value;
            RaisePropertyChanged();
        }
    }

    private bool _promocodeEntered;

    public bool PromocodeEntered
    {
        get => _promocodeEntered;
        private set
        {
            if (_promocodeEntered == value)
                return;

            _promocodeEntered = value;
            RaisePropertyChanged();
        }
    }

    private bool _promocodeError;

    public bool PromocodeError
    {
        get => _promocodeError;
        private set
        {
            if (_promocodeError == value)
                return;

            _promocodeError = value;
            RaisePropertyChanged();
        }
    }

    private bool _promocodeChanged;

    public bool PromocodeChanged
    {
        get => _promocodeChanged;
        private set
        {
            if (_promocodeChanged == value)
                return;

            _promocodeChanged = value;
            RaisePropertyChanged();
        }
    }

    private string _promocodeErrorMessage = string.Empty;

    public string PromocodeErrorMessage
    {
        get => _promocodeErrorMessage;
        private set
        {
            if (string.Equals(_promocodeErrorMessage, value, StringComparison.Ordinal))
                return;

            _promocodeErrorMessage = value;
            RaisePropertyChanged();
        }
    }

    private string _promocodeErrorLink = string.Empty;

    public string PromocodeErrorLink
    {
        get => _promocodeErrorLink;
        private set
        {
            if (string.Equals(_promocodeErrorLink, value, StringComparison.Ordinal))
                return;

            _promocodeErrorLink = value;
            RaisePropertyChanged();
        }
    }

    public string PromocodeTitle=> "Промокод";

    public UICommand PromocodeErrorCommand { get; } = new();

    public UICommand PromocodeCancelCommand { get; } = new();

    public UICommand<BrokerToken> OpenStampsNoConnectCommand { get; } = new();

    public UICommand PromocodeFocusCommand { get; } = new();

    public UICommand PauseCommand { get; } = new();

    private AccordionElementState _pointsPaymentState = AccordionElementState.Gone;

    public AccordionElementState PointsPaymentState
    {
        // The points section state. Becoming Active while the promo code is Active removes the
        // code first, which in turn may reload the data.
        get => _pointsPaymentState;
        private set
        {
            if (_pointsPaymentState == value)
            {
                return;
            }

            if (value == AccordionElementState.Active && _promocodeState == AccordionElementState.Active)
            {
                OnPromocodeRemoveClicked();
            }

            _pointsPaymentState = value;
            RaisePropertyChanged();
        }
    }

    private int _pointsPaymentMaxValue;

    public int PointsPaymentMaxValue
    {
        get => _pointsPaymentMaxValue;
        private set
        {
            if (_pointsPaymentMaxValue == value)
                return;

            _pointsPaymentMaxValue = value;
            RaisePropertyChanged();
        }
    }

    private int _pointsPaymentMinValue;

    public int PointsPaymentMinValue
    {
        get => _pointsPaymentMinValue;
        private set
        {
            if (_pointsPaymentMinValue == value)
                return;

            _pointsPaymentMinValue = value;
            RaisePropertyChanged();
        }
    }

    private int _pointsPaymentValue;

    /// <summary>
    /// Every change recomputes totals, payment method prices and the button text. Callers that
    /// change the state without changing the value call UpdateTotalPrice themselves because the
    /// setter exits early on an equal value.
    /// </summary>
    public int PointsPaymentValue
    {
        get => _pointsPaymentValue;
        set
        {
            if (_pointsPaymentValue == value)
                return;

            _pointsPaymentValue = value;
            RaisePropertyChanged();
            UpdateTotalPrice();
        }
    }

    public string PointsPaymentTitle => "Списание баллов";

    private string _pointsAvailableText = string.Empty;

    public string PointsAvailableText
    {
        get => _pointsAvailableText;
        private set
        {
            if (string.Equals(_pointsAvailableText, value, StringComparison.Ordinal))
                return;

            _pointsAvailableText = value;
            RaisePropertyChanged();
        }
    }

    private string _pointsBurnableText = string.Empty;

    public string PointsBurnableText
    {
        get => _pointsBurnableText;
        set
        {
            if (string.Equals(_pointsBurnableText, value, StringComparison.Ordinal))
                return;

            _pointsBurnableText = value;
            RaisePropertyChanged();
        }
    }

    private int _stampsWithdrawValue;

    public int StampsWithdrawValue
    {
        get => _stampsWithdrawValue;
        set
        {
            if (_stampsWithdrawValue == value)
                return;

            _stampsWithdrawValue = value;
            RaisePropertyChanged();
        }
    }

    public string StampsWithdrawTitle => "Списание марок";

    private LinkedText? _pointsPaymentAdultText;

    public LinkedText? PointsPaymentAdultText
    {
        get => _pointsPaymentAdultText;
        private set
        {
            if (Equals(_pointsPaymentAdultText, value))
                return;

            _pointsPaymentAdultText = value;
            RaisePropertyChanged();
        }
    }

    private LinkedText? _noPointsText;

    public LinkedText? NoPointsText
    {
        get => _noPointsText;
        private set
        {
            if (Equals(_noPointsText, value))
                return;

            _noPointsText = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Default text with a no-op link, shown until UpdateBonuses replaces it with the
    /// server-provided informer.
    /// </summary>
    private LinkedText? _pointsNotAvailableText = new ("Списание баллов в настоящий момент невозможно.\nВоспользоваться своими баллами можно позднее.", "позднее", () => { });

    public LinkedText? PointsNotAvailableText
    {
        get => _pointsNotAvailableText;
        private set
        {
            if (Equals(_pointsNotAvailableText, value))
                return;

            _pointsNotAvailableText = value;
            RaisePropertyChanged();
        }
    }

    private string _email = string.Empty;

    /// <summary>
    /// Null is stored as an empty string. The save-new-email option appears only for the user's own
    /// order, with a non-empty email that differs from the profile email, and hiding it also
    /// unticks it.
    /// </summary>
    public string Email
    {
        get => _email;
        set
        {
            if (string.Equals(_email, value, StringComparison.Ordinal))
                return;

            _email = value ?? string.Empty;
            RaisePropertyChanged();

            IsSaveNewEmailVisible = !CustomRecipient &&
                                    !string.IsNullOrEmpty(_email) &&
                                    _email != _profileEmail;

            if (!IsSaveNewEmailVisible)
            {
                IsSaveNewEmail = false;
            }

            RaisePropertyChanged(nameof(IsEmailValid));
            RaisePropertyChanged(nameof(PaymentButtonEnabled));

            ValidateEmail();
        }
    }
    
    private string _emailError = string.Empty;

    public string EmailError
    {
        get => _emailError;
        private set
        {
            if (string.Equals(_emailError, value, StringComparison.Ordinal))
                return;

            _emailError = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Whitespace-only input counts as invalid before the format check runs.
    /// </summary>
    public bool IsEmailValid => !string.IsNullOrWhiteSpace(Email) && AuthValidationHelper.IsValidEmail(Email);

    /// <summary>
    /// Decides whether the order can be sent. Views read it often and each read writes a log line
    /// and, through IsDeliveryValid, may update DeliveryError.
    /// </summary>
    public bool PaymentButtonEnabled
    {
        get
        {
            _logService.LogInfo(
                "PaymentButtonEnabled",
                $"IsEmailValid = {IsEmailValid}({Email}) " +
                $"IsNameValid = {IsNameValid}({Name}) " +
                $"IsPhoneFilled = {IsPhoneFilled}({Phone}) " +
                $"IsDeliveryValid = {IsDeliveryValid}({SelectedDeliveryDate}) " +
                $"IsPaymentMethodSelected = {IsPaymentMethodSelected}", LogType.UserAction, SystemType.ECom);

            // Email must be valid; name validity and a filled phone are required only when someone
            // else receives the order; a date slot is needed except for express delivery; and a
            // payment method must be chosen.
            if (IsEmailValid &&
                (!CustomRecipient || IsNameValid) &&
                (!CustomRecipient || CustomRecipient && IsPhoneFilled) &&
                IsDeliveryValid &&
                IsPaymentMethodSelected)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Reads the shared context on each access. When Commit changes the method in the context, it
    /// raises this notification explicitly because nothing else would.
    /// </summary>
    public ReceivingMethod ReceivingMethod => _ecomContext.ReceivingMethod;

    private readonly Subject<DeliveryDateTimeViewModel.Parameter>
        _selectDeliveryCommand = new();

    /// <summary>
    /// Views subscribe to the Debounce(300) stream rather than the subject. OnSelectDeliveryClicked
    /// pushes into the subject.
    /// </summary>
    public IObservable<DeliveryDateTimeViewModel.Parameter> SelectDeliveryCommand => _selectDeliveryCommand.Debounce(300);

    /// <summary>
    /// Runs at start through StartWith and on every change of CustomRecipient. Only the switch back
    /// to the user's own order refills name, phone and email from the profile; switching to another
    /// recipient keeps the current values.
    /// </summary>
    private void OnCustomRecipientChanged(bool custom)
    {
        if (!custom)
        {
            var profile = _userContext.Profile;
            Name = profile.FirstName;
            Phone = profile.Phone ?? string.Empty;

            // _profileEmail is set before Email so the Email setter compares against the new
            // profile email and keeps the save-new-email option hidden for the unchanged address.
            _profileEmail = profile.Email ?? string.Empty;
            Email = profile.Email ?? string.Empty;
            ValidateEmail();
        }
    }

    /// <summary>
    /// Does not send the order directly; the subject feeds the debounced Commit pipeline set up in
    /// Start.
    /// </summary>
    public void OnPaymentClicked()
    {
        AppAnalytics.Firebase.ButtonClick("checkout_tap_on_pay");
        _commitSubject.OnNext(Unit.Default);
    }

    public void OnSelectDeliveryClicked()
    {
        AppAnalytics.Firebase.ButtonClick("checkout_tap_on_date");
        // Before opening the picker, marks the day matching the current selection and, within that
        // day, only the matching slot; every other day has all its slots unselected. With no
        // current selection the flags are left as they are.
        if (_selectedDateTime != null)
        {
            _dates.ForEach(d =>
            {
                d.IsSelected = d.Date == _selectedDateTime.Day.Date;
                if (!d.IsSelected)
                {
                    d.Times.ForEach(x => x.IsSelected = false);
                }
                else
                {
                    d.Times.ForEach(x => x.IsSelected = x.SlotId == _selectedDateTime.Time.SlotId);
                }
            });
        }

        _selectDeliveryCommand.OnNext(new DeliveryDateTimeViewModel.Parameter(_dates));
    }

    private readonly Subject<CheckoutWebViewModel.Parameter> _paymentCommand =
        new();

    public IObservable<CheckoutWebViewModel.Parameter> GoToPaymentCommand =>
        _paymentCommand.Debounce(300);

    private readonly Subject<CheckoutSuccessViewModel.Parameter>
        _successfulPaymentSubject = new();

    public IObservable<CheckoutSuccessViewModel.Parameter> SuccessfulPaymentCommand =>
        _successfulPaymentSubject.Debounce(300);

    private readonly Subject<InfoPageViewModel.Parameter> _onOpenInfoPage = new();

    public IObservable<InfoPageViewModel.Parameter> OpenInfoPageCommand => _onOpenInfoPage.Debounce(300);

    /// <summary>
    /// Stores the chosen slot for Commit and builds the shown text. Today and tomorrow use the
    /// DayOfWeek text, other days the DayOfMonth text, then a space and the slot's TimeRange, for
    /// example a day label followed by "10:00–12:00".
    /// </summary>
    public void OnDateTimeSelected(SelectedDateTime selectedDateTime)
    {
        _selectedDateTime = selectedDateTime;

        var dayText = selectedDateTime.Day.IsToday || selectedDateTime.Day.IsTomorrow
            ? selectedDateTime.Day.DayOfWeek
            : selectedDateTime.Day.DayOfMonth;

        SelectedDeliveryDate = dayText + " " + selectedDateTime.Time.TimeRange;
    }

    /// <summary>
    /// An empty code is ignored. Otherwise the data is reloaded while keeping the selected slot,
    /// and because the promo section is Active the request carries the code.
    /// </summary>
    public void OnPromocodeOkClicked()
    {
        if (string.IsNullOrEmpty(PromocodeValue))
            return;

        LoadData(true).SafeFireAndForget();
    }

    /// <summary>
    /// Taps on inactive methods are ignored. Otherwise exactly one method ends up selected and the
    /// button text follows its payment type.
    /// </summary>
    public void OnPaymentMethodSelected(PaymentMethodItemViewModel paymentMethodItemViewModel)
    {
        if (!paymentMethodItemViewModel.IsActive)
            return;

        foreach (var item in PaymentMethodItemViewModels)
        {
            item.IsSelected = false;
        }

        paymentMethodItemViewModel.IsSelected = true;
        IsPaymentMethodSelected = true;
        RefreshButtonText();
    }

    /// <summary>
    /// Repeats the last failed operation: a load keeps no slot selection, and a commit goes through
    /// the same checks as a tap on the pay button.
    /// </summary>
    public void Retry()
    {
        switch (_retryAction)
        {
            case RetryAction.GetData:
                LoadData(false).SafeFireAndForget();
                return;
            case RetryAction.Commit:
                Commit().SafeFireAndForget();
                return;
        }
    }

    #region Deliver On Door Info

    private readonly Subject<System.Reactive.Unit> _popToRootCommand = new();

    public IObservable<System.Reactive.Unit> PopToRootCommand =>
        _popToRootCommand.Debounce(300);

    public UICommand<DeliveryWeightViewModel.Parameter> OpenDeliveryInfoCommand { get; } = new();

    /// <summary>
    /// Does nothing when the navigation parameter has no delivery weight data, which also keeps the
    /// info icon hidden in LoadData.
    /// </summary>
    public void OnDeliveryInfoClicked()
    {
        var deliveryWeightViewModelParameter = _parameter.DeliveryWeightViewModelParameter;
        if (deliveryWeightViewModelParameter == null)
        {
            return;
        }

        OpenDeliveryInfoCommand.Trigger(deliveryWeightViewModelParameter);
    }

    #endregion

    #region Default Page

    /// <summary>
    /// Pay taps land here; Start subscribes Commit to it through PerformDebouncingTask.
    /// </summary>
    private readonly Subject<Unit> _commitSubject = new();

    private readonly Subject<Unit> _onBackPressed = new();

    private readonly Subject<Unit> _goBackCommand = new();

    public IObservable<Unit> PopBackCommand => _goBackCommand.Debounce(300);

    private readonly Subject<Unit> _onCommitError = new();
    
    private readonly Subject<CarFormViewModel.Parameter> _onAddCar = new();
    private readonly Subject<Unit> _onSelectCar = new();

    public IObservable<Unit> CommitErrorCommand => _onCommitError.Debounce(300);

    public IObservable<CarFormViewModel.Parameter> OpenAddCarCommand => _onAddCar.Debounce(300);

    public IObservable<Unit> OpenSelectCarCommand => _onSelectCar.Debounce(300);
    
    private readonly Subject<CheckoutPointsPaymentInformerViewModel.Parameter> _onOpenPointsInformer = new();
    
    public IObservable<CheckoutPointsPaymentInformerViewModel.Parameter> OpenPointsInformerCommand => _onOpenPointsInformer.Debounce(300);

    /// <summary>
    /// The mapping is the identity, so the parameter given to Trigger reaches the popup as it is.
    /// </summary>
    public UICommand<ErrorProductsViewModel.Parameter, ErrorProductsViewModel.Parameter> OpenErrorProductsPopup = new(p => p);
    
    #endregion
    
    protected override string ScreenName => "Checkout";
    string IYandexMetricaScreenViewModel.ScreenNameForBaseEvents => "Checkout";
    string IYandexMetricaScreenViewModel.ScreenName => "Checkout";

    /// <summary>
    /// Order matters: the commit pipeline and observers are wired before the first LoadData so that
    /// taps and property changes during the load are handled.
    /// </summary>
    public override async Task Start()
    {
        await base.Start();

        _commitSubject.PerformDebouncingTask(Commit).Subscribe().AddTo(CloseDisposable);

        AppAnalytics.Ecom.OpenCheckoutScreen();

        // StartWith replays the current value, so the first run fills name, phone and email from
        // the profile before LoadData compares them with an existing order.
        this.OnPropertyChanges(x => x.CustomRecipient)
            .ObserveOn(MainThread.Scheduler)
            .StartWith(CustomRecipient)
            .Subscribe(OnCustomRecipientChanged).AddTo(CloseDisposable);

        // A separate subscription without StartWith, so the analytics event fires only on real
        // toggles and not at screen start.
        this.OnPropertyChanges(x => x.CustomRecipient)
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(_ => { AppAnalytics.Firebase.ButtonClick("checkout_tap_on_checkbox_not_me"); })
            .AddTo(CloseDisposable);
        
        // Any edit of the promo code clears the entered, error and info flags until the server
        // confirms the new code.
        this.OnPropertyChanges(x => x.PromocodeValue)
            .Subscribe(_ => { OnPromcodeChanged(); })
            .AddTo(CloseDisposable);

        // The car block follows changes in the cars repository, including the refresh LoadData
        // requests for car pickup.
        _carsRepository.Cars.CollectionChangedAsObservable()
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(_ =>
            {
                UpdateCarView();
            })
            .AddTo(CloseDisposable);
        
        PromocodeErrorCommand.Subscribe(_ => OnPromocodeErrorCommand()).AddTo(CloseDisposable);
        PromocodeCancelCommand.Subscribe(_ => OnPromocodeCancelCommand()).AddTo(CloseDisposable);

        await LoadData(false);
    }

    /// <summary>
    /// Start already loads once, so only later resumes reload, keeping the selected slot if it is
    /// still offered.
    /// </summary>
    public override async Task OnResumed()
    {
        await base.OnResumed();

        if (!_firstStart)
            await LoadData(true);

        _logService.LogInfo("CheckoutViewModel", "Открыт экран checkout", LogType.UserAction, SystemType.MobileApp);
        
        _firstStart = false;
    }

    /// <summary>
    /// Triggers PauseCommand before the base pause.
    /// </summary>
    public override Task OnPaused()
    {
        PauseCommand.Trigger();
        return base.OnPaused();
    }

    /// <summary>
    /// Loads checkout data and fills the whole screen. With saveCurrentDateTime the chosen slot is
    /// kept when it is still offered; otherwise an existing order's slot or the nearest slot is
    /// picked. Every failure path sets the error texts, a GetData retry and State Error.
    /// </summary>
    private async Task LoadData(bool saveCurrentDateTime = false)
    {
        // Keeps the server's error for a rejected promo code so UpdateBonuses can show its message
        // after the retry without the code succeeds.
        CheckoutNoDataError? noDataError = null;

        State = VisualState.InProgress;

        // Request id for each receiving method. RegionDefault and any other value fall into the
        // default, 1, the same as Delivery, and the same id later picks the matching receive
        // method from the response.
        var methodId = _ecomContext.ReceivingMethod switch
        {
            ReceivingMethod.Delivery => 1,
            ReceivingMethod.Pickup => 2,
            ReceivingMethod.CarPickup => 3,
            ReceivingMethod.ExpressDelivery => 4,
            _ => 1
        };

        // The promo code is sent only while its section is Active; otherwise an empty string asks
        // for prices without it.
        var dataResult = await _checkoutService.GetData(new CheckoutDataRequest(
            methodId,
            PromocodeState == AccordionElementState.Active ? PromocodeValue : string.Empty,
            DiscardStamps)
        );

        var (isSuccess, _, responseData, error) = dataResult;

        if (!isSuccess || responseData == null)
        {
            // With stamps to be discarded and the loyalty service unreachable, the user is told
            // first and the request is repeated with stamps kept and no promo code.
            // GotNoComarchError makes UpdateBonuses skip the points request afterwards.
            if (DiscardStamps && error is CheckoutNoComarchError)
            {
                GotNoComarchError = true;
                await ShowNoComarchPopupAsync();
                DiscardStamps = false;
                dataResult = await _checkoutService.GetData(new CheckoutDataRequest(
                    methodId,
                    string.Empty,
                    false)
                );

                (isSuccess, _, responseData, error) = dataResult;

                if (!isSuccess)
                {
                    _retryAction = RetryAction.GetData;
                    var (title, message) = _errorTranslator.Translate(error);
                    ErrorTitle = title;
                    ErrorMessage = message;
                    State = VisualState.Error;
                    return;
                }
            }
            else
            {
                // A no-data error while a promo code is applied is treated as a rejected code: the
                // data is fetched again without it, and the saved error is shown in the promo
                // section later.
                if (PromocodeState == AccordionElementState.Active && error is CheckoutNoDataError)
                {
                    noDataError = (CheckoutNoDataError)error;
                    dataResult = await _checkoutService.GetData(new CheckoutDataRequest(
                            methodId,
                            string.Empty,
                            false)
                    );

                    (isSuccess, _, responseData, error) = dataResult;

                    if (!isSuccess)
                    {
                        _retryAction = RetryAction.GetData;
                        var (title, message) = _errorTranslator.Translate(error);
                        ErrorTitle = title;
                        ErrorMessage = message;
                        State = VisualState.Error;
                        return;
                    }
                }
                else
                {
                    _retryAction = RetryAction.GetData;

                    var (title, message) = _errorTranslator.Translate(error);

                    ErrorTitle = title;
                    ErrorMessage = message;

                    State = VisualState.Error;
                    return;
                }
            }
        }

        // The success path continues below; a null response after the retries above is not handled
        // by any of these branches.
        _checkoutData = responseData;

        StampsWithdrawValue = _checkoutData.Summary.Stamps;

        // When the response lists products that cannot be ordered, the popup is shown and the rest
        // of the screen is not refreshed.
        if (_checkoutData.Data.SbermarketErrors?.Any() ?? false)
        {
            ShowErrorProductsList(_checkoutData);
            return;
        }
        
        IsAdultWarningVisible = _cart.Items.Any(c => c.IsAdult);

        CheckoutDataDto checkoutInfo = _checkoutData.Data;

        var checkoutSummary = _checkoutData.Summary;

        // Matches by the request id from the switch above; a response without that method is shown
        // as an error.
        var receiveMethod = checkoutInfo.ReceiveMethods.FirstOrDefault(x => x.MethodId == methodId);

        if (receiveMethod == null)
        {
            _retryAction = RetryAction.GetData;
            var (title, message) = _errorTranslator.Translate(error);
            ErrorTitle = title;
            ErrorMessage = message;
            State = VisualState.Error;
            return;
        }

        var deliveryAddress = _ecomContext.DeliveryAddress;

        // Falls back to the user address service when the context has no delivery address, using
        // its result value.
        if (deliveryAddress == null)
        {
            var deliveryAddressResult = await _userAddressService.CurrentAddress();
            deliveryAddress = deliveryAddressResult.Value;
        }

        // The address line shows the delivery address for delivery methods and the active store's
        // address for every other method.
        Street = _ecomContext.ReceivingMethod.IsDelivery()
            ? deliveryAddress.AddressLine
            : _ecomContext.ActiveStore.Address;

        // ProducePayments already yields only visible methods; the extra filter keeps the list to
        // visible entries before the selection is carried over.
        var paymentMethodsVisible = ProducePayments(_checkoutData).Where(x => x.IsVisible).ToList();

        if (_ecomContext.ReceivingMethod.IsDelivery())
        {
            HasDeliveryToDoor = _ecomContext.ActiveStore.HasDeliveryToDoor;

            // Only the first stored address is used. Each field takes the server value when it is
            // not blank and otherwise keeps what is already on screen, so user edits are not wiped
            // by empty server fields.
            var dataAddress = checkoutInfo.UserAddresses.FirstOrDefault();
            
            if (dataAddress != null)
            {
                Porch = !string.IsNullOrWhiteSpace(dataAddress.Porch) ? dataAddress.Porch : Porch;
                Floor = !string.IsNullOrWhiteSpace(dataAddress.Floor) ? dataAddress.Floor : Floor;
                Flat = !string.IsNullOrWhiteSpace(dataAddress.Flat) ? dataAddress.Flat : Flat;
                Intercom = !string.IsNullOrWhiteSpace(dataAddress.Intercom) ? dataAddress.Intercom : Intercom;
                Comment = !string.IsNullOrWhiteSpace(dataAddress.Comment) == true ? dataAddress.Comment : Comment;
            }
        }
        
        // Express delivery shows the title and a text with the store's delivery time in minutes;
        // every other method gets the general text.
        IsDeliveryInfoTitleVisible = _ecomContext.ReceivingMethod == ReceivingMethod.ExpressDelivery;
        DeliveryInfoText = _ecomContext.ReceivingMethod == ReceivingMethod.ExpressDelivery
            ? $"У вас выбрана экспресс-доставка.\nДоставим за {_ecomContext.ActiveStore.ExpressDeliveryTime} минут"
            : "Доставим заказ в удобное \r\nдля вас время. Изменить способ получения можно в корзине";
        
        // The old selection is carried to the new list by name, and only onto a method that is
        // still active and visible, so a reload keeps the user's choice.
        var selectedPaymentMethod = PaymentMethodItemViewModels
            .FirstOrDefault(m => m.IsSelected);

        if (selectedPaymentMethod != null)
        {
            paymentMethodsVisible.ForEach(m =>
                m.IsSelected = m.IsActive && m.IsVisible && selectedPaymentMethod.Name == m.Name);
        }

        PaymentMethodItemViewModels.ReplaceRange(paymentMethodsVisible);

        // With no active method an alert asks for another store. With exactly one active method it
        // is selected automatically, so the user never has to tap a single option.
        if (PaymentMethodItemViewModels.All(x => !x.IsActive))
        {
            _infoMessageService.ShowAlert(string.Empty,
                "В данном магазине нет доступных методов оплаты. Выберите другой магазин.",
                new[] { new AlertButton { Title = "ОК" } }, CancellationToken.None);
        }
        else if (PaymentMethodItemViewModels.Count(x => x.IsActive) == 1)
        {
            PaymentMethodItemViewModels.First(x => x.IsActive).IsSelected = true;
            IsPaymentMethodSelected = true;
        }
        
        // The replacement list is rebuilt from the active store, and the earlier selection is put
        // back so a reload does not reset it.
        var selectedItem = ReplacementsViewModel.SelectedItem;
        ReplacementsViewModel.ReplacementItemViewModels.ReplaceRange(
            _ecomContext.ActiveStore.Replacements.Select(x => new ReplacementItemViewModel(x)));
        ReplacementsViewModel.SelectedItem = selectedItem;

        // The address sent with a delivery commit; Commit writes the current porch, floor, flat,
        // intercom and comment into it.
        _defaultAddress = deliveryAddress != null
            ? AddressMapper.ToUserAddress(deliveryAddress)
            : null;

        // Delivery methods read their slots from the delivery info and the others from the pickup
        // info.
        _dates = CheckoutDeliveryMapper.Map(_ecomContext.ReceivingMethod.IsDelivery()
            ? receiveMethod.DeliveryInfo.Dates
            : receiveMethod.PickupInfo.Dates);

        // A kept slot must still exist by date, slot id and time range in the new list. Otherwise
        // an existing order's choices are applied, or the nearest slot when there is none.
        saveCurrentDateTime = saveCurrentDateTime && SlotContains(_selectedDateTime, _dates);
        if (!saveCurrentDateTime)
        {
            if (_checkoutData.Data.ExistingOrder != null)
            {
                SetExistingOrderData(_checkoutData.Data.ExistingOrder);
            }
            else
            {
                SetNearestDateTime();
            }
        }

        // Rechecks the custom name, since the recipient mode may have changed while an existing
        // order was applied.
        SetCustomName(_customName);

        // The label reads "Товары" when there are regular items and "Резерв" when the cart has
        // only adult items, with the cart's total quantity in both cases.
        TotalItemsPriceText = Items.Any()
            ? $"Товары ({_cart.TotalItemsQty})"
            : $"Резерв ({_cart.TotalItemsQty})";

        // Missing price parts count as zero; for example a regular part of 900 and no adult part
        // give a total of 900.
        _totalItemsPriceValue = (checkoutSummary.NonAdultItemsPrice?.Value ?? 0) +
                                (checkoutSummary.AdultItemsPrice?.Value ?? 0);

        _totalCartItemsPriceValue = checkoutSummary.NonAdultItemsPrice?.Value ?? 0;
        _totalReservedItemsPriceValue = checkoutSummary.AdultItemsPrice?.Value ?? 0;

        _totalDiscountValue = GetTotalDiscountValue(checkoutSummary);
        _promocodeDiscountValue = GetPromocodeDiscountValue(checkoutSummary);

        // With a discount the count text is a single space, otherwise the quantity in brackets.
        TotalItemsCountText = HasDiscount ? " " : $"({_cart.TotalItemsQty})";

        // Pickup and car pickup are always shown as free and never offer delivery to the door.
        // Other methods show the summary delivery price, with "Бесплатно" at zero.
        if (_ecomContext.ReceivingMethod == ReceivingMethod.Pickup ||
            _ecomContext.ReceivingMethod == ReceivingMethod.CarPickup)
        {
            DeliveryPrice = "Бесплатно";
            HasDeliveryToDoor = false;
        }
        else
        {
            var isDeliveryFree = checkoutSummary.DeliveryPrice.Value == 0;

            DeliveryPrice = isDeliveryFree
                ? "Бесплатно"
                : $"{checkoutSummary.DeliveryPrice.Value:C}";

            // The info icon appears only for paid delivery when the navigation parameter has
            // delivery weight data with a non-zero over-price.
            IsDeliveryInfoIconVisible =
                _ecomContext.ReceivingMethod.IsDelivery() &&
                !isDeliveryFree &&
                _parameter.DeliveryWeightViewModelParameter != null &&
                _parameter.DeliveryWeightViewModelParameter.DeliveryOverPrice != decimal.Zero;
        }

        // For car pickup the cars are refreshed; the collection observer from Start then updates
        // the car block.
        if (_ecomContext.ReceivingMethod == ReceivingMethod.CarPickup)
        {
            await _carsRepository.GetCars(true);
        }

        // Commit sends these: the receive method id from the response and the summary and delivery
        // prices used by UpdateTotalPrice.
        _receiveMethodId = receiveMethod.Id;

        _summaryPrice = checkoutSummary.Price.Value ?? 0;
        _deliveryPrice = checkoutSummary.DeliveryPrice.Value ?? 0;

        // Computed properties have no setters, so their notifications are raised here after all
        // backing values are set.
        RefreshButtonText();
        RaisePropertyChanged(nameof(IsDeliveryInfoTitleVisible));
        RaisePropertyChanged(nameof(PriceText));
        RaisePropertyChanged(nameof(TotalItemsPrice));
        RaisePropertyChanged(nameof(HasDiscount));
        RaisePropertyChanged(nameof(TotalDiscount));
        RaisePropertyChanged(nameof(HasPromocodeDiscount));
        RaisePropertyChanged(nameof(PromocodeDiscount));
        RaisePropertyChanged(nameof(PaymentButtonText));
        RaisePropertyChanged(nameof(TotalInCartOrderPrice));
        RaisePropertyChanged(nameof(TotalReservedOrderPrice));
        RaisePropertyChanged(nameof(ExpandableHidden));

        // Bonuses run after prices so the points and promo states, informers and discounts match
        // the data just loaded; the total and button text are recomputed last.
        await UpdateBonuses(_checkoutData, GotNoComarchError, noDataError);
        await ShowChangeInLoyaltyRegion();
        UpdateTotalPrice();
        
        State = VisualState.Default;
    }

    /// <summary>
    /// Pushes the popup parameter through the data broker, opens the popup with the returned token
    /// and waits for its result, so the caller continues only after the popup is dismissed.
    /// </summary>
    private async Task ShowNoComarchPopupAsync()
    {
        var parameter = new StampsComarchNoConnectViewModel.Parameter();
        
        OpenStampsNoConnectCommand.Trigger(_dataBroker.Push(parameter));
        
        await parameter.WaitForResultAsync();
    }

    /// <summary>
    /// Collects the product ids from every error entry, skipping entries without data, then matches
    /// them against the cart. A missing image link becomes an empty string.
    /// </summary>
    private void ShowErrorProductsList(CheckoutDto checkoutDto)
    {
        var fullListOfGimaIds = new List<string>();

        checkoutDto.Data.SbermarketErrors.ForEach(y =>
        {
            var gimaIds = y.Data?.ToList();
            if (gimaIds != null)
            {
                fullListOfGimaIds.AddRange(gimaIds);
            }
        });

        var items = _cart.Items
            .Where(x => fullListOfGimaIds.Contains(x.GimaId))
            .Select(x =>
            {
                var imageUrl = _ecomImageLinkProvider.BuildLink(x.ImageId) ?? "";
                return new ErrorProductViewModel(x.GimaId, x.Name, imageUrl);
            });

        OpenErrorProductsPopup.Trigger(new ErrorProductsViewModel.Parameter(items.ToArray()));
    }

    /// <summary>
    /// Online payment shows the price of the selected method, reduced by the points amount while
    /// the points section is Active; for example 1200 with 300 points shows 900 in currency format.
    /// Offline or no selection shows the place-order text.
    /// </summary>
    private void RefreshButtonText()
    {
        var selectedPaymentMethod = PaymentMethodItemViewModels.FirstOrDefault(item => item.IsSelected);

        if (selectedPaymentMethod?.PaymentType == PaymentType.Online)
        {
            if (_pointsPaymentState == AccordionElementState.Active)
            {
                PaymentButtonText = $"Оплатить {selectedPaymentMethod.PriceValue - PointsPaymentValue:C}";
            }
            else
            {
                PaymentButtonText = $"Оплатить {selectedPaymentMethod.Price}";
            }
        }
        else
        {
            PaymentButtonText = "Оформить заказ";
        }
    }

    /// <summary>
    /// Converts each visible server payment entry to a row. A key equal to the lower-cased offline
    /// type name becomes offline and every other key online; a null dictionary yields nothing.
    /// </summary>
    private IEnumerable<PaymentMethodItemViewModel> ProducePayments(CheckoutDto checkout)
    {
        foreach (var payment in checkout.AvailablePayments ?? new Dictionary<string, PaymentMethodDto>())
        {
            if (payment.Value.IsVisible)
            {
                var paymentType = payment.Key == PaymentType.Offline.ToString().ToLower()
                    ? PaymentType.Offline
                    : PaymentType.Online;

                var paymentName = paymentType == PaymentType.Offline
                    ? "Оплата при получении"
                    : "Оплата онлайн";

                yield return new PaymentMethodItemViewModel
                {
                    PaymentMethodDto = payment.Value,
                    PaymentType = paymentType,
                    Name = paymentName,
                    Quantity = payment.Value.ItemsCount,
                    Price = $"{payment.Value.Sum:C2}",
                    PriceValue = payment.Value.Sum,
                    IsActive = payment.Value.IsActive,
                    IsVisible = payment.Value.IsVisible
                };
            }
        }
    }

    /// <summary>
    /// Recomputes each row's price from the server sum so repeated points changes never stack; for
    /// example a sum of 1500 with 200 points becomes 1300.
    /// </summary>
    private void UpdatePaymentMethodsPrices()
    {
        foreach (var pm in PaymentMethodItemViewModels)
        {
            if (_pointsPaymentState == AccordionElementState.Active)
            {
                pm.Price = $"{pm.PaymentMethodDto.Sum - PointsPaymentValue:C}";
            }
            else
            {
                pm.Price = $"{pm.PaymentMethodDto.Sum:C}";
            }
        }
    }

    /// <summary>
    /// Focusing the field hides its error, leaving it shows the validation result again.
    /// </summary>
    public void OnEmailFocus(bool isFocused)
    {
        if (isFocused)
        {
            DropEmailErrorState();
        }
        else
        {
            ValidateEmail();
        }
    }
    
    private void DropEmailErrorState()
    {
        EmailError = string.Empty;
    }

    /// <summary>
    /// Sends the order. Invalid input only shows the field errors. Otherwise an optional profile
    /// email update comes first, then the commit request, then navigation or error handling by
    /// error type.
    /// </summary>
    private async Task Commit()
    {
        var paymentMethodItem = PaymentMethodItemViewModels
            .FirstOrDefault(x => x.IsSelected);

        // The phone and payment errors are set here because their setters only update on a value
        // change; the commit error event lets the view react.
        if (!PaymentButtonEnabled)
        {
            CustomPhoneError = string.IsNullOrWhiteSpace(_customPhone)
                ? FieldRequiredText
                : !_isPhoneFilled
                    ? FieldNotFilledText
                    : string.Empty;
            PaymentMethodError = _isPaymentMethodSelected ? string.Empty : PaymentMethodRequiredText;
            _onCommitError.OnNext(Unit.Default);
            return;
        }

        State = VisualState.InProgress;
        Email.RemoveOddWhiteSpaceInTheEndIfExists();
        // The profile email is changed in place before saving. On failure it is restored, the
        // server message is shown and the order is not sent; on success _profileEmail follows the
        // new value.
        if (IsSaveNewEmail)
        {
            _userContext.Profile!.Email = Email;
            var profileSaved = await _profileInteractor.UpdateProfile(_userContext.Profile);
            var (isProfileSaved, _, _, error) = profileSaved;
            if (!isProfileSaved)
            {
                _userContext.Profile.Email = _profileEmail;
                if (error != null && !string.IsNullOrEmpty(error.Message))
                {
                    _infoMessageService.ShowSnackbar(error.Message);
                    EmailError = error.Message;
                }

                State = VisualState.Default;
                return;
            }

            _profileEmail = Email;
        }

        // No selected method is shown as an unknown error with a reload retry.
        if (paymentMethodItem == null)
        {
            var (title, message) = _errorTranslator.Translate(new UnknownError());
            ErrorTitle = title;
            ErrorMessage = message;
            _retryAction = RetryAction.GetData;

            State = VisualState.Error;
            return;
        }

        // Sent as the lower-cased payment type name, matching the keys ProducePayments compares
        // against.
        var paymentType = paymentMethodItem.PaymentType.ToString().ToLower();
        var selectedReplacement = ReplacementsViewModel.SelectedItem;

        // The recipient takes the custom fields when ordering for someone else and the profile
        // fields otherwise; the phone passes through PhoneHelper.TryFix, and the email is always
        // the one entered here.
        var commitData = new CheckoutCommitDto
        {
            Recipient = new CheckoutRecipient
            {
                Name = CustomRecipient ? CustomName : Name,
                Phone = PhoneHelper.TryFix(CustomRecipient ? CustomPhone : Phone),
                Email = Email
            },
            Payment = new CheckoutPayment
            {
                ReturnUrl = _paymentUrlHelper.ReturnUrl,
                FailureUrl = _paymentUrlHelper.FailureUrl,
                PaymentMethod = paymentType
            }
        };

        // Express delivery keeps the date and slot optional, since a slot may not be chosen for
        // it.
        if (_defaultAddress != null && _ecomContext.ReceivingMethod == ReceivingMethod.ExpressDelivery)
        {
            _defaultAddress.Porch = Porch;
            _defaultAddress.Flat = Flat;
            _defaultAddress.Floor = Floor;
            _defaultAddress.Intercom = Intercom;
            _defaultAddress.Comment = Comment;

            commitData.Receive = new CheckoutReceive
            {
                Id = _receiveMethodId,
                MethodId = (int)_ecomContext.ReceivingMethod,
                DeliveryAddress = _defaultAddress,
                ReplacementMethodId = selectedReplacement?.Id,
                DeliveryToDoor = DeliveryToDoor,
                DeliveryDate = _selectedDateTime?.Day.Date,
                DeliveryDateTime = _selectedDateTime?.Time.SlotId,
            };
        }
        else if (_defaultAddress != null && _ecomContext.ReceivingMethod == ReceivingMethod.Delivery)
        {
            // Planned delivery copies the same address details and sends the chosen date and slot.
            _defaultAddress.Porch = Porch;
            _defaultAddress.Flat = Flat;
            _defaultAddress.Floor = Floor;
            _defaultAddress.Intercom = Intercom;
            _defaultAddress.Comment = Comment;
            commitData.Receive = new CheckoutReceive
            {
                Id = _receiveMethodId,
                MethodId = (int)_ecomContext.ReceivingMethod,
                DeliveryAddress = _defaultAddress,
                DeliveryDate = _selectedDateTime.Day.Date,
                DeliveryDateTime = _selectedDateTime.Time.SlotId,
                ReplacementMethodId = selectedReplacement?.Id,
                DeliveryToDoor = DeliveryToDoor,
                
            };
        }
        else
        {
            // Every other case sends a pickup-style receive block with no address, the comment as
            // pickup comment and the chosen slot as pickup date and time.
            _defaultAddress = null;
            commitData.Receive = new CheckoutReceive
            {
                Id = _receiveMethodId,
                MethodId = (int)_ecomContext.ReceivingMethod,
                DeliveryAddress = null,
                DeliveryDate = null,
                DeliveryDateTime = null,
                PickupComment = Comment ?? "",
                PickupDate = _selectedDateTime.Day.Date,
                PickupDateTime = _selectedDateTime.Time.SlotId,
                ReplacementMethodId = selectedReplacement?.Id,
                DeliveryToDoor = DeliveryToDoor,
            };
        }

        // Points are clamped to the allowed range before sending, for example 1200 with a range of
        // 0 to 800 sends 800.
        if (_pointsPaymentState == AccordionElementState.Active)
        {
            commitData.Receive.UsedPoints = PointsPaymentValue.Clamp(PointsPaymentMinValue, PointsPaymentMaxValue);
        }

        // The code is sent only while the section is Active and the server has confirmed it; an
        // edited but unconfirmed code stays out of the order.
        if (_promocodeState == AccordionElementState.Active && !string.IsNullOrWhiteSpace(PromocodeValue) &&
            PromocodeEntered)
        {
            commitData.Receive.Promocode = PromocodeValue;
        }

        commitData.Receive.DiscardStamps = DiscardStamps;

        var commitResult = await _checkoutService.Commit(commitData);
        var (isSuccess, _, value, commitError) = commitResult;
        
        // Analytics calls run without being awaited. Offline payment goes straight to the success
        // screen; online payment needs a payment URL from the response.
        if (isSuccess)
        {
            var orderIds = value.OrderIds;
            AppAnalytics.MindboxSdk.CreateOrder(_userContext, commitData, _checkoutData).SafeFireAndForget();
            AppAnalytics.Firebase.Checkout(Lanmerio.Common.Analytics.Firebase.FirebaseCheckoutProgress.CheckoutPay);
            Task.Run(() => AppAnalytics.AppMetrica.BeginCheckoutEvent(this, orderIds, commitData.Receive.Promocode))
                .SafeFireAndForget();
            if (paymentMethodItem.PaymentType == PaymentType.Offline)
            {
                State = VisualState.Default;
                _successfulPaymentSubject.OnNext(new CheckoutSuccessViewModel.Parameter(
                    CheckoutSuccessType.PaymentCompleted,
                    orderIds,
                    paymentMethodItem.PaymentType));
                return;
            }

            // An empty payment URL is logged and shown as an error whose retry repeats the commit.
            var paymentUrl = value.PaymentUrl;
            if (string.IsNullOrWhiteSpace(paymentUrl))
            {
                _retryAction = RetryAction.Commit;

                _logService.LogError("CheckoutViewModel", "Получен пустой payment URL", LogType.ApiRequest, SystemType.ECom);

                var (title, message) = _errorTranslator.Translate(new UnknownError());
                ErrorTitle = title;
                ErrorMessage = message;
                State = VisualState.Error;
                return;
            }

            _paymentCommand.OnNext(_paymentUrlHelper.GetParameter(paymentUrl, orderIds));
        }
        else
        {
            // Each known commit error has its own recovery and returns early; any other error
            // falls through to the Error state with a commit retry.
            if (commitError is IncorrectAddressError)
            {
                // The alert's only button returns the user to the root page so another store can
                // be picked.
                _infoMessageService.ShowAlert("Адрес не соответствует выбранному магазину.",
                    "Выберите ближайший магазин на экране корзины и повторите попытку.",
                    new[]
                    {
                        new AlertButton
                        {
                            Title = "Вернуться в корзину", Action = PopRootBack, Type = ActionType.Positive
                        }
                    }, CancellationToken.None);
                State = VisualState.Default;
                return;
            }
            else if (commitError is CheckoutNoPointsPayment)
            {
                // The server refused points payment: the points section shows the no-connection
                // state and the value goes back to the maximum.
                PointsPaymentState = AccordionElementState.NoComarch;
                PointsPaymentValue = PointsPaymentMaxValue;
                State = VisualState.Default;
                return;
            }
            else if (commitError is ExpiredTimeSlotError)
            {
                // An expired slot reloads data without keeping the old slot.
                await LoadData(false);

                if (_ecomContext.ReceivingMethod == ReceivingMethod.ExpressDelivery)
                {
                    // Express with offered times only asks to try again. Without times the method
                    // switches to planned delivery, the navigation parameter is rebuilt with the
                    // standard weight for that method, and the data is loaded again.
                    if (_dates.First().Times.Any())
                    {
                        _infoMessageService.ShowSnackbar(
                            "Извините, что-то пошло не так. Пожалуйста, попробуйте еще раз");
                    }
                    else
                    {
                        _ecomContext.ReceivingMethod = ReceivingMethod.Delivery;
                        RaisePropertyChanged(nameof(ReceivingMethod));
                        if (_parameter.DeliveryWeightViewModelParameter != null)
                        {
                            _parameter = new Parameter(
                                _parameter.HasAlcohol,
                                _parameter.DiscardStamps,
                                new DeliveryWeightViewModel.Parameter(
                                    _parameter.DeliveryWeightViewModelParameter.DeliveryPrice,
                                    _parameter.DeliveryWeightViewModelParameter.DeliveryOverPrice,
                                    _ecomContext.ActiveStore.GetStandardWeightForDeliveryType(_ecomContext.ReceivingMethod),
                                    ReceivingMethod));
                        }
                        await LoadData(false);
                        _infoMessageService.ShowSnackbar(
                            "Экспресс-доставка сейчас недоступна. Пожалуйста, выберите дату и время плановой доставки");
                    }
                }
                else
                {
                    // For planned methods the selection is cleared so the user must pick a new
                    // slot before the button becomes available again.
                    _selectedDateTime = null;
                    SelectedDeliveryDate = string.Empty;
                    DeliveryError = "Выберите удобную дату";
                    _onCommitError.OnNext(Unit.Default);
                    _infoMessageService.ShowSnackbar(_ecomContext.ReceivingMethod == ReceivingMethod.Delivery
                        ? "Дата и время доставки устарели, пожалуйста, выберите новые"
                        : "Дата и время получения заказа устарели, пожалуйста, выберите новые");
                }

                State = VisualState.Default;
                return;
            }
            else if (commitError is CheckoutNoComarchError)
            {
                // Waits for the no-connection popup, then keeps stamps and reloads;
                // GotNoComarchError makes the reload skip the points request.
                var parameter = new StampsComarchNoConnectViewModel.Parameter();
                OpenStampsNoConnectCommand.Trigger(_dataBroker.Push(parameter));
                await parameter.WaitForResultAsync();
                DiscardStamps = false;
                GotNoComarchError = true;
                await LoadData(false);
                return;
            }
            else
            {
                _retryAction = RetryAction.Commit;
                var (title, message) = _errorTranslator.Translate(commitError);
                ErrorTitle = title;
                ErrorMessage = message;
            }
        }

        State = isSuccess ? VisualState.Default : VisualState.Error;
    }
    
    /// <summary>
    /// TapOnEntrance through TapOnUsePoints only send analytics events and change no state.
    /// </summary>
    public void TapOnEntrance()
    {
        AppAnalytics.Firebase.ButtonClick("checkout_tap_on_entrance");
    }

    public void TapOnFloor()
    {
        AppAnalytics.Firebase.ButtonClick("checkout_tap_on_floor");
    }

    public void TapOnFlat()
    {
        AppAnalytics.Firebase.ButtonClick("checkout_tap_on_flat");
    }

    public void TapOnCode()
    {
        AppAnalytics.Firebase.ButtonClick("checkout_tap_on_code");
    }

    public void TapOnComment()
    {
        AppAnalytics.Firebase.ButtonClick("checkout_tap_on_comment");
    }

    /// <summary>
    /// The not-me tap events are sent only while ordering for another recipient.
    /// </summary>
    public void TapOnNotMeName()
    {
        if (CustomRecipient)
        {
            AppAnalytics.Firebase.ButtonClick("checkout_tap_on_not_me_name");
        }
    }

    public void TapOnNotMeTel()
    {
        if (CustomRecipient)
        {
            AppAnalytics.Firebase.ButtonClick("checkout_tap_on_not_me_tel");
        }
    }

    public void TapOnNotMeEmail()
    {
        if (CustomRecipient)
        {
            AppAnalytics.Firebase.ButtonClick("checkout_tap_on_not_me_email");
        }
    }

    public void TapOnPromocode()
    {
        AppAnalytics.Firebase.ButtonClick("checkout_tap_on_promocode");
    }

    public void TapOnUsePoints()
    {
        AppAnalytics.Firebase.ButtonClick("checkout_tap_on_spend_loyality_points");
    }

    public void OnBackPressed()
    {
        _onBackPressed.OnNext(System.Reactive.Unit.Default);
    }

    /// <summary>
    /// Expanding toggles only when both regular and reserved items exist; otherwise it is forced
    /// closed. The dependent flags are raised because they are computed.
    /// </summary>
    public void OnSwitchIsExpanded()
    {
        if (!CanExpand)
        {
            IsExpanded = false;
        }
        else
        {
            IsExpanded = !IsExpanded;
        }

        RaisePropertyChanged(nameof(CanExpand));
        RaisePropertyChanged(nameof(HasDiscount));
        RaisePropertyChanged(nameof(ExpandableHidden));
    }

    public void OnDriveCarChange()
    {
        _onSelectCar.OnNext(System.Reactive.Unit.Default);
    }

    public void OnDriveCarAdd()
    {
        _onAddCar.OnNext(new CarFormViewModel.Parameter(null));
    }

    /// <summary>
    /// Opens the promo code section only from Inactive, which may close an active points section,
    /// then moves focus to the input.
    /// </summary>
    public void OnPromocodeAdd()
    {
        if(PromocodeState == AccordionElementState.Inactive)
        {
            PromocodeState = AccordionElementState.Active;
            PromocodeFocusCommand.Trigger();
        }
    }

    /// <summary>
    /// Opens the points section from Inactive with the full available amount. The explicit
    /// UpdateTotalPrice covers a value that already equals the maximum, where the setter would skip
    /// the recalculation.
    /// </summary>
    public void OnPointsPaymentAdd()
    {
        if (PointsPaymentState == AccordionElementState.Inactive)
        {
            PointsPaymentState = AccordionElementState.Active;
            PointsPaymentValue = PointsPaymentMaxValue;
            UpdateTotalPrice();
        }
    }

    /// <summary>
    /// Closing from Active lets the PromocodeState setter clear the code and reload if a discount
    /// was applied.
    /// </summary>
    public void OnPromocodeRemoveClicked()
    {
        if(PromocodeState == AccordionElementState.Active)
        {
            PromocodeState = AccordionElementState.Inactive;
        }
    }

    /// <summary>
    /// Closing restores the maximum for the next opening and recomputes totals without the
    /// deduction.
    /// </summary>
    public void OnPointsPaymentRemove()
    {
        if (PointsPaymentState == AccordionElementState.Active)
        {
            PointsPaymentState = AccordionElementState.Inactive;
            PointsPaymentValue = PointsPaymentMaxValue;
            UpdateTotalPrice();
        }
    }
    
    /// <summary>
    /// Opens the points informer only when the alcohol informer text exists, passing its first
    /// highlight or an empty string.
    /// </summary>
    public void OnPointsPaymentInfoClick()
    {
        var adultText = PointsPaymentAdultText;
        if (adultText != null)
        {
            var highlight = PointsPaymentAdultText!.Highlights.FirstOrDefault() ?? "";
            _onOpenPointsInformer.OnNext(new CheckoutPointsPaymentInformerViewModel.Parameter(adultText.Text, highlight));
        }
    }

    /// <summary>
    /// Keeps only digits, then clamps to the allowed range. For example "1 250" becomes 1250 and
    /// with a range of 0 to 800 becomes 800. Text without digits or too long for an int leaves the
    /// value unchanged.
    /// </summary>
    public void SetPointsPaymentValue(string value)
    {
        value = string.Join("", value.Where(c => char.IsDigit(c)));
        if (int.TryParse(value, out var result))
        {
            PointsPaymentValue = result.Clamp(PointsPaymentMinValue, PointsPaymentMaxValue);
        }
    }

    /// <summary>
    /// Sets the value to the minimum, which UpdateBonuses sets to 0.
    /// </summary>
    public void ResetPointsPaymentValue()
    {
        PointsPaymentValue = PointsPaymentMinValue;
    }

    /// <summary>
    /// Empty email shows the required text, a bad format shows the format text, otherwise the error
    /// is cleared.
    /// </summary>
    private void ValidateEmail()
    {
        if (string.IsNullOrEmpty(_email))
        {
            EmailError = FieldRequiredText;
            return;
        }
        
        if (!AuthValidationHelper.IsValidEmail(_email))
        {
            EmailError = "Проверьте формат почты";
            return;
        }
        
        EmailError = string.Empty;
    }

    /// <summary>
    /// Only the first promo code in the summary is shown. An inactive one leaves PromocodeEntered
    /// false and returns before the discount list is refreshed.
    /// </summary>
    private void SetupPromocodesAndDiscounts(CheckoutSummary summary, CheckoutNoDataError? noDataError)
    {
        if (!summary.Promocodes.IsNullOrEmpty())
        {
            var promo = summary.Promocodes.First();
            if (promo.Status == PromocodeStatus.Active)
            {
                // The code is assigned before the flags, because the PromocodeValue observer from
                // Start clears them on each change; setting them afterwards leaves the code marked
                // as confirmed.
                PromocodeValue = promo.Code;
                PromocodeError = false;
                PromocodeEntered = true;
                PromocodeInfo = promo.Condition ?? string.Empty;
                PromocodeChanged = false;
            }
            else
            {
                PromocodeEntered = false;
                return;
            }
        }
        else
        {
            // A typed code with no promo code in the summary counts as rejected: the saved server
            // error is shown, or a default message when there is none.
            if (!string.IsNullOrEmpty(PromocodeValue))
            {
                ShowPromocodeError(noDataError ?? new CheckoutNoDataError{Message = "Указан некорректный промокод"});
            }

            PromocodeEntered = false;
            IsOldDeliveryPriceVisible = false;
        }

        // Every discount becomes a row, with a missing value shown as an empty string.
        DiscountItems.ReplaceRange(summary.Discounts
            .Select(d => new DiscountItemViewModel(d.Name, d.Value?.ToString("C2") ?? string.Empty)));
    }

    private void PopRootBack()
    {
        _popToRootCommand.OnNext(System.Reactive.Unit.Default);
    }

    private void ShowLoyaltyRules()
    {
        _onOpenInfoPage.OnNext(new InfoPageViewModel.Parameter(InfoType.LoyaltyPolicy) { TabBarVisible = false });
    }

    private void ShowStampsRules()
    {
        _onOpenInfoPage.OnNext(new InfoPageViewModel.Parameter(InfoType.StampsPolicy) { TabBarVisible = false });
    }

    /// <summary>
    /// Looks up the active store's city by FiasId; a failed request or unknown city leaves
    /// IsInLoyalty unchanged.
    /// </summary>
    private async Task ShowChangeInLoyaltyRegion()
    {
        var citiesResult = await _storeService.Cities();

        if (citiesResult.IsFailure)
            return;

        var currentRegion =
            citiesResult.Value.FirstOrDefault(region => region.FiasId == _ecomContext.ActiveStore.City.FiasId);

        if(currentRegion == null)
            return;

        IsInLoyalty = currentRegion.IsInLoyalty;
    }
    
    /// <summary>
    /// Sums the changes of product discounts not linked to a promo code. Example: product 100
    /// unlinked, product 50 linked to a promo code and a non-product 30 give 100. Discounts without
    /// a change add nothing.
    /// </summary>
    private decimal GetTotalDiscountValue(CheckoutSummary checkoutSummary)
    {
        bool IsProductDiscount(CheckoutDiscountDto discount)
        {
            return discount.Type == CheckoutDiscountType.Product;
        }

        bool IsPromocodeDiscount(CheckoutDiscountDto discount)
        {
            return checkoutSummary.Promocodes.Where(p => p.DiscountId.GetValueOrDefault() == discount.Id).Any();
        }

        var totalDiscountValue = 0M;
        foreach (var discount in checkoutSummary.Discounts)
        {
            if (IsProductDiscount(discount) && !IsPromocodeDiscount(discount))
            {
                if (discount.Change.HasValue)
                {
                    totalDiscountValue += discount.Change.Value;
                }
            }
        }

        return totalDiscountValue;
    }

    /// <summary>
    /// Sums every promo code change; codes without a change add nothing.
    /// </summary>
    private decimal GetPromocodeDiscountValue(CheckoutSummary checkoutSummary)
    {
        var totalDiscountValue = 0M;

        foreach (var promo in checkoutSummary.Promocodes)
        {
            if (promo.Change.HasValue)
            {
                totalDiscountValue += promo.Change.Value;
            }
        }

        return totalDiscountValue;
    }

    /// <summary>
    /// Applies a previous order's recipient and slot. The recipient is treated as someone else when
    /// name, phone or email differ from the values already taken from the profile.
    /// </summary>
    private void SetExistingOrderData(CheckoutExistingOrderDto existingOrder)
    {
        if (existingOrder.Recipient != null)
        {
            CustomRecipient = Name != existingOrder.Recipient.Name ||
                              !Phone.ComparePhoneNumbers(existingOrder.Recipient.Phone) ||
                              Email != existingOrder.Recipient.Email;

            if (CustomRecipient)
            {
                CustomName = existingOrder.Recipient.Name;
                CustomPhone = existingOrder.Recipient.Phone;
                // The email comes from the order, then the profile email, then an empty string.
                Email = existingOrder.Recipient.Email ?? _userContext.Profile?.Email ?? string.Empty;
            }
        }

        if (existingOrder.Receive?.DeliveryAddress != null)
        {
            var currentAddress = _ecomContext.DeliveryAddress;
            var currentAddressString = currentAddress != null
                ? AddressMapper.ToUserAddress(currentAddress)?.AddressString
                : null;

            // The old slot is reused only when the order used the same receiving method and the
            // same address string; otherwise the nearest slot is chosen.
            if (existingOrder.Receive.MethodId != (int)_ecomContext.ReceivingMethod ||
                existingOrder.Receive.DeliveryAddress.AddressString != currentAddressString)
            {
                SetNearestDateTime();
                return;
            }

            // Delivery methods take the order's delivery slot; pickup also brings back the pickup
            // comment and uses the pickup slot.
            if (_ecomContext.ReceivingMethod.IsDelivery())
            {
                SelectDateTimeFromExistingOrder(existingOrder.Receive.DeliveryDate!, existingOrder.Receive.DeliveryDateTime!);
            }

            if (_ecomContext.ReceivingMethod == ReceivingMethod.Pickup)
            {
                Comment = existingOrder.Receive.PickupComment ?? string.Empty;
                SelectDateTimeFromExistingOrder(existingOrder.Receive.PickupDate!, existingOrder.Receive.PickupDateTime!);
            }
        }
        else
        {
            // An order without a delivery address falls back to the nearest slot.
            SetNearestDateTime();
        }
    }

    /// <summary>
    /// Reuses a slot only if its date and slot id are still offered and the date is later than now.
    /// A date for today parses to midnight, which is not later than the current moment, so only
    /// future days are reused; anything else falls back to the nearest slot.
    /// </summary>
    private void SelectDateTimeFromExistingOrder(string existingDate, string timeSlotId)
    {
        var date = _dates?.FirstOrDefault(x => x.Date == existingDate);
        var time = date?.Times.FirstOrDefault(x => x.SlotId == timeSlotId);
        var isDate = DateTime.TryParse(date?.Date, out var day);

        if (date != null && time != null && isDate && day > DateTime.Now)
        {
            OnDateTimeSelected(new SelectedDateTime(date, time));
            return;
        }

        SetNearestDateTime();
    }

    /// <summary>
    /// Takes the first slot of the first date. If that date has no slots the result is null, even
    /// if later dates have some.
    /// </summary>
    private SelectedDateTime? GetNearestDateTime()
    {
        var date = _dates?.FirstOrDefault();
        var time = date?.Times.FirstOrDefault();

        if (time != null)
        {
            return new SelectedDateTime(date!, time);
        }

        return null;
    }

    /// <summary>
    /// Without a nearest slot the previous selection and text are left as they were.
    /// </summary>
    private void SetNearestDateTime()
    {
        var selectedDateTime = GetNearestDateTime();

        if (selectedDateTime == null)
            return;

        OnDateTimeSelected(selectedDateTime);
    }

    #region Private data

    /// <summary>
    /// Receive method id sent with the commit, taken from the response by LoadData.
    /// </summary>
    private long _receiveMethodId = 1;

    private UserAddress? _defaultAddress;

    private RetryAction _retryAction;

    private SelectedDateTime? _selectedDateTime;

    /// <summary>
    /// Summary and delivery prices from the last load; UpdateTotalPrice subtracts delivery and
    /// points from these.
    /// </summary>
    private decimal _summaryPrice;

    private decimal _deliveryPrice;

    private decimal _totalDiscountValue;

    private decimal _promocodeDiscountValue;

    private decimal _totalItemsPriceValue;

    private decimal _totalReservedItemsPriceValue;

    private decimal _totalCartItemsPriceValue;

    /// <summary>
    /// Email known to be stored in the profile; it decides whether the save-new-email option is
    /// offered and is restored on a failed profile update.
    /// </summary>
    private string _profileEmail = string.Empty;

    private bool _firstStart = true;
    
    /// <summary>
    /// The car chosen through UpdateCar; it takes priority over the repository's default car.
    /// </summary>
    private Car? _selectedDefaultCar;

    /// <summary>
    /// Copies the entered address details into the context's delivery address and notifies, for
    /// delivery methods and RegionDefault with an address present, then always pops back.
    /// </summary>
    private void SaveAddressData()
    {
        var deliveryAddress = _ecomContext.DeliveryAddress;
        if (_ecomContext.ReceivingMethod.IsDelivery() ||
            _ecomContext.ReceivingMethod == ReceivingMethod.RegionDefault)
        {
            if (deliveryAddress != null)
            {
                deliveryAddress.Porch = Porch;
                deliveryAddress.Flat = Flat;
                deliveryAddress.Floor = Floor;
                deliveryAddress.Intercom = Intercom;
                deliveryAddress.Comment = Comment ?? "";

                _ecomContext.UpdateDeliveryAddressWithNotify(deliveryAddress);
            }
        }

        _goBackCommand.OnNext(Unit.Default);
    }
    
    /// <summary>
    /// Only relevant for car pickup. With no cars only CarAvailable is updated; otherwise the
    /// chosen car, the default car or the first car fills the block, in that order.
    /// </summary>
    private void UpdateCarView()
    {
        if (_ecomContext.ReceivingMethod != ReceivingMethod.CarPickup)
            return;

        CarAvailable = _carsRepository.Cars.Any();

        if(!CarAvailable)
            return;

        if(_selectedDefaultCar != null)
        {
            DriveCarNumber = _selectedDefaultCar.CarNumber;
            DriveCarDescription = $"{_selectedDefaultCar.CarColor} {_selectedDefaultCar.CarMark}";
            return;
        }

        var selectedCar = _carsRepository.Cars.FirstOrDefault(x => x.IsDefault) ?? _carsRepository.Cars.First();
        DriveCarNumber = selectedCar.CarNumber;
        DriveCarDescription = $"{selectedCar.CarColor} {selectedCar.CarMark}";
    }

    /// <summary>
    /// Remembers the explicit choice so later repository changes keep showing it.
    /// </summary>
    public void UpdateCar(Car car)
    {
        _selectedDefaultCar = car;
        UpdateCarView();
    }

    #region Payment method

    /// <summary>
    /// Turns a server informer paragraph into LinkedText. With a link the text joins the part
    /// before the anchor, the anchor's inner text and the part after it up to the paragraph end;
    /// the link phrase is the anchor text.
    /// </summary>
    private LinkedText? ExtractLinkedTextBonuses(string html)
    {
        var text = html.ContainsIgnoreCase("</a>", StringComparison.OrdinalIgnoreCase)
            ? html.Substring("<p>", "<a href") +
              html.Substring("\">", "</a>") +
              html.Substring("</a>", "</p>")
            : html.Substring("<p>", "</p>");

        var linkText = html.ContainsIgnoreCase("</a>", StringComparison.OrdinalIgnoreCase)
            ? html.Substring("\">", "</a>")
            : "";

        // The link opens the employee loyalty page for employees and the general loyalty page
        // otherwise.
        return new LinkedText(text, linkText,
            () =>
            {
                if (_userContext.Profile?.IsLanmerioEmployee ?? false)
                {
                    _onOpenInfoPage.OnNext(new InfoPageViewModel.Parameter(InfoType.EmployeesLoyaltyPolicy)
                        { TabBarVisible = false });
                }
                else
                {
                    _onOpenInfoPage.OnNext(new InfoPageViewModel.Parameter(InfoType.LoyaltyPolicy)
                        { TabBarVisible = false });
                }
            });
    }

    /// <summary>
    /// Example with points Active: summary 1500, delivery 200 and 300 points give an order price of
    /// 1000 and a total of 1200; with points inactive 1300 and 1500. Then row prices and button
    /// text follow.
    /// </summary>
    private void UpdateTotalPrice()
    {
        if (_pointsPaymentState == AccordionElementState.Active)
        {
            TotalOrderPrice = $"{_summaryPrice - _deliveryPrice - PointsPaymentValue:C}";
            TotalPrice = $"{_summaryPrice - PointsPaymentValue:C}";
        }
        else
        {
            TotalOrderPrice = $"{_summaryPrice - _deliveryPrice:C}";
            TotalPrice = $"{_summaryPrice:C}";
        }

        UpdatePaymentMethodsPrices();
        RefreshButtonText();
    }

    #endregion

    #region Name

    /// <summary>
    /// Stores the custom name and checks it only for another recipient; for the user's own order
    /// the flag is false but is not required by PaymentButtonEnabled.
    /// </summary>
    private void SetCustomName(string value)
    {
        _customName = value;

        if (CustomRecipient)
        {
            IsNameValid = AuthValidationHelper.IsValidFirstName(_customName);
        }
        else
        {
            IsNameValid = false;
        }
        
        // Blank shows the required text, invalid shows the format text, otherwise no error.
        CustomNameError = string.IsNullOrWhiteSpace(_customName)
            ? FieldRequiredText
            : !IsNameValid
                ? FieldIncorrectText
                : string.Empty;
        RaisePropertyChanged(nameof(IsNameValid));
        RaisePropertyChanged(nameof(PaymentButtonEnabled));
    }

    #endregion

    #region Bonuses

    /// <summary>
    /// Sets promo and points states and informers from the segment and points requests. With stamps
    /// discarded both sections are off.
    /// </summary>
    private async Task UpdateBonuses(CheckoutDto checkoutData, bool gotNoComarchError, CheckoutNoDataError? noDataError)
    {
        if (!DiscardStamps)
        {
            var bonusesResult = await _checkoutService.Segment();

            if (bonusesResult.IsSuccess && bonusesResult.Value.Content != null)
            {
                // The informers come from raw server texts converted by ExtractLinkedTextBonuses.
                OnlyOneMechanicInformer = ExtractLinkedTextBonuses(bonusesResult.Value.Content.InformerActiveTwoMechanicRawText);
                PointsPaymentAdultText = ExtractLinkedTextBonuses(bonusesResult.Value.Content.InformerIsAlcoholRawText);
                NoPointsText = ExtractLinkedTextBonuses(bonusesResult.Value.Content.InformerNoPointsRawText);
                PointsNotAvailableText = ExtractLinkedTextBonuses(bonusesResult.Value.Content.InformerComarchNoConnectRawText);
                var activeMechanicID = bonusesResult.Value.Content.ActiveMechanicId;
                // The promo section is enabled for ActiveMechanicId 2 or 3; points are considered
                // further below only for 3.
                _promocodeState.SetState(activeMechanicID == 2 || activeMechanicID == 3);

                Result<CheckoutPointsResponseDto, DomainError> pointsResult;
                // After a no-connection error the points request is not repeated and a failure of
                // that type is used instead.
                if (gotNoComarchError)
                {
                    pointsResult = Result.Failure<CheckoutPointsResponseDto, DomainError>(new CheckoutNoComarchError());
                }
                else
                {
                    pointsResult = await _checkoutService.Points();
                }
                
                // Points are offered only with a non-zero total and regular items; the value
                // starts at the full available amount, for example "Доступно 500 из 800".
                if (pointsResult.IsSuccess &&
                    pointsResult.Value.Content != null &&
                    pointsResult.Value.Content.Total != 0 &&
                    checkoutData.Summary.NonAdultItemsPrice != null)
                {
                    _pointsPaymentState.SetState(activeMechanicID == 3);
                    PointsPaymentMaxValue = pointsResult.Value.Content.Available;
                    PointsPaymentMinValue = 0;
                    PointsPaymentValue = PointsPaymentMaxValue;
                    PointsAvailableText = $"Доступно {PointsPaymentMaxValue} из {pointsResult.Value.Content.Total}";
                    PointsBurnableText = pointsResult.Value.Content.BurnablePointsText;
                }
                else if (checkoutData.Summary.NonAdultItemsPrice == null)
                {
                    // Without regular items points are disabled; with zero points or a
                    // no-connection failure the section shows the matching informer state for
                    // mechanic 3, otherwise it is disabled.
                    PointsPaymentState = AccordionElementState.Disabled;
                }
                else if(pointsResult.IsSuccess && pointsResult.Value.Content != null && pointsResult.Value.Content.Total == 0 && activeMechanicID == 3)
                {
                    PointsPaymentState = AccordionElementState.NoPoints;
                }
                else if(pointsResult.IsFailure && pointsResult.Error is CheckoutNoComarchError && activeMechanicID == 3)
                {
                    PointsPaymentState = AccordionElementState.NoComarch;
                }
                else
                {
                    PointsPaymentState = AccordionElementState.Disabled;
                }
            }
            else
            {
                _promocodeState.SetState(bonusesResult.IsFailure && bonusesResult.Error is CheckoutNoComarchError);
                _pointsPaymentState.SetState(false);
            }
        }
        else
        {
            _promocodeState.SetState(false);
            _pointsPaymentState.SetState(false);
        }

        // Raised here because parts of the state above go through the backing fields or SetState,
        // which do not notify by themselves.
        RaisePropertyChanged(nameof(PromocodeState));
        RaisePropertyChanged(nameof(PointsPaymentState));

        // The one-mechanic informer appears when the promo section is enabled and the points
        // section is enabled or shows its no-points or no-connection informer.
        OnlyOneMechanicInformerVisible = _promocodeState.IsEnabled() && (_pointsPaymentState.IsEnabled() || _pointsPaymentState == AccordionElementState.NoComarch || _pointsPaymentState == AccordionElementState.NoPoints);
        BonusesEnabled = !DiscardStamps && (_promocodeState.IsEnabled() || _pointsPaymentState.IsEnabled());

        // Promo codes and discount rows are refreshed only when the promo section is enabled.
        if (_promocodeState.IsEnabled())
            SetupPromocodesAndDiscounts(checkoutData.Summary, noDataError);
    }
    
    #endregion

    #region Promocode errors

    /// <summary>
    /// Marks the code as rejected and shows the server message or a default one; the link text is
    /// wrapped in underline tags and the screen returns to Default.
    /// </summary>
    private void ShowPromocodeError(CheckoutNoDataError error)
    {
        PromocodeError = true;
        PromocodeChanged = false;
        PromocodeErrorMessage = error.Message ?? "Вы указали неверный промокод. Попробуйте ввести код еще раз.";
        PromocodeErrorLink = $"<u>{error.Link ?? "Условия акции"}</u>";
        State = VisualState.Default;
    }

    /// <summary>
    /// Runs on every PromocodeValue change and clears the confirmed state until the server accepts
    /// the new code.
    /// </summary>
    private void OnPromcodeChanged()
    {
        PromocodeError = false;
        PromocodeEntered = false;
        PromocodeInfo = string.Empty;
        PromocodeChanged = true;
    }

    /// <summary>
    /// The link text is never empty after ShowPromocodeError, so the promo code info page opens
    /// whenever an error was shown.
    /// </summary>
    private void OnPromocodeErrorCommand()
    {
        if (!string.IsNullOrEmpty(PromocodeErrorLink))
        {
            _onOpenInfoPage.OnNext(new InfoPageViewModel.Parameter(InfoType.PromocodeInfoPage)
                { TabBarVisible = false });
        }
    }

    /// <summary>
    /// Clears the code and reloads while keeping the selected slot; the request carries an empty
    /// code.
    /// </summary>
    private void OnPromocodeCancelCommand()
    {
        PromocodeResetState();        
        LoadData(true).SafeFireAndForget();
    }
    
    private void PromocodeResetState()
    {
        PromocodeValue = string.Empty;
        PromocodeChanged = false;
        PromocodeError = false;
        PromocodeEntered = false;
    }

    #endregion
    
    /// <summary>
    /// Matches by date, slot id and time range. Example: a slot 2 on a given date with range 10–12
    /// matches only if that date still lists slot 2 with the same range. A null slot never matches.
    /// </summary>
    private static bool SlotContains(SelectedDateTime? slot, List<DeliveryDateItemViewModel> inDates)
    {
        if (slot != null)
        {
            return inDates
                .Where(i => slot.Day.Date == i.Date)
                .SelectMany(i => i.Times)
                .Any(t => slot.Time.SlotId == t.SlotId && slot.Time.TimeRange == t.TimeRange);
        }
        return false;
    }
    #endregion
}
