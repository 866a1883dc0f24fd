/*
 * A screen view model for one product's page. It gets the product from its navigation parameter or
 * loads it from the repository for the active store, and reloads it whenever the active store
 * changes. It follows cart events to keep the in-cart quantity and the texts built from it
 * current. User actions such as adding or removing items, typing a quantity, choosing
 * modifications or gluing values, and opening reviews go through the cart, the review service or
 * the UI commands the view subscribes to for navigation. Two token-guarded timers hide the weight
 * note after 5 s and the quantity changer after 3 s.
 */
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Web;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Deeplinks;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Cart.Managers;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.Products.Gluings;
using Lanmerio.Common.Ecom.Products.Modifications;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Reviews.Model;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.Managers.Dialogs;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.Profile;
using Lanmerio.Common.Profile.WaitList;
using Lanmerio.Common.Recommendations;
using Lanmerio.Common.Recommendations.ViewModels;
using Lanmerio.Common.Reviews;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;
using DryIoc;
using Refit;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.Ecom.Products.ViewModels;

public sealed partial class ProductDetailsViewModel : ScreenViewModel, IModificationsViewModel, IYandexMetricaScreenViewModel
{
    /// <summary>
    /// Navigation input. Start throws unless at least one of Product, ProductCode or GimaId is set.
    /// A supplied Product is shown without fetching. Otherwise LoadProductDetail looks the product
    /// up by ProductCode and GimaId.
    /// </summary>
    public class Parameter
    {
        public Product? Product { get; set; }
        public string ProductCode { get; set; }
        public string GimaId { get; set; }
        public List<string> Breadcrumbs { get; set; }
        public ForCase ForCase { get; set; } = ForCase.Default;
        /// <summary>
        /// Chooses the sales channel: the "offline"/"online" string for the product fetch,
        /// Channel.Offline/Online for the review check. It is also copied into the reviews
        /// navigation parameter.
        /// </summary>
        public bool OfflinePurchase { get; set; }
        /// <summary>
        /// GluingValueSelected sets this to true when it opens a sibling product in place of the
        /// current one.
        /// </summary>
        public bool ReplaceLastInBackStack { get; set; }

        /// <summary>
        /// Parameterless constructor for Newtonsoft.Json, which then fills the object through the
        /// property setters.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public Parameter()
        {
        }

        public Parameter(Product product, ForCase forCase = ForCase.Default)
        {
            Product = product;
            ForCase = forCase;
        }

        /// <summary>
        /// Builds a parameter from codes only, so Start must fetch the product. gimaId may stay
        /// null.
        /// </summary>
        public Parameter(string productCode, string gimaId = null)
        {
            ProductCode = productCode;
            GimaId = gimaId;
        }
    }

    public enum ForCase
    {
        Default,
        PriceChecker
    }

    /// <summary>
    /// LoadProductDetail sets InProgress while fetching, then Default on success, Empty for a
    /// NoDataError and Error for any other failure. AddReview and the age gate also use InProgress
    /// while they wait.
    /// </summary>
    public enum VisualState
    {
        Default,
        InProgress,
        Error,
        Empty
    }

    private const int BadgesLimit = 2;
    /// <summary>
    /// How many characteristics the collapsed list shows. The toggle also uses it to tell whether
    /// the list is collapsed or expanded.
    /// </summary>
    private const int CharacteristicsLimit = 5;
    
    /// <summary>
    /// Replacing the whole collection notifies the view; changes inside the collection are reported
    /// by ObservableRangeCollection itself.
    /// </summary>
    public ObservableRangeCollection<Review> Reviews
    {
        get => _reviews;
        private set
        {
            if(Equals(_reviews, value))
                return;

            _reviews = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// ReviewCountText is built from Rate.ReviewsCount, so a new Rate notifies it too.
    /// </summary>
    public Rate? Rate
    {
        get => _rate;
        private set
        {
            if (Equals(_rate, value))
            {
                return;
            }

            _rate = value;
            RaisePropertyChanged(nameof(ReviewCountText));
            RaisePropertyChanged();
        }
    }
    
    public bool ReviewingIsAllowed
    {
        get { return _reviewingIsAllowed; }
        private set
        {
            if (_reviewingIsAllowed == value)
                return;

            _reviewingIsAllowed = value;
            RaisePropertyChanged(nameof(ReviewingIsAllowed));
        }
    }
    
    /// <summary>
    /// The chosen value for each modification, keyed by modification code, so choosing again
    /// replaces the earlier choice. Its count is compared with Modifications.Count to tell whether
    /// every modification is chosen. Its values go into ProductOffer.
    /// </summary>
    private readonly IDictionary<string, SelectedModification> _selectedModifications = new Dictionary<string, SelectedModification>();

    /// <summary>
    /// Pushed out through ShowTooltipCommand. Start emits null here each time the quantity changer
    /// hides.
    /// </summary>
    private readonly Subject<AttributedText> _showTooltip = new();
    private readonly Subject<Unit> _openCart = new();
    
    private Product? _product;
    private string _title;
    private string _errorTitle = string.Empty;
    private string _errorMessage = string.Empty;
    private List<Lanmerio.Common.Ecom.Extensions.ProductBadge> _visibleBadges = new();
    private List<string> _imageUrls = new();
    private string _oldPrice;
    private string _discountValue;
    private string _cashbackAmount;
    private bool _isDelayedCashback;
    private string _stampsAmount;
    private string _nPlusOneText;
    private bool _isNPlusOneBadgeSmall;
    private string _discountEndDate;
    private bool _isLoyaltyProgramDiscount;
    private string _unitTypeText;
    private bool _unitTypeInfoButtonVisible;
    private string _price;
    private string _stockInfo = string.Empty;
    private string _currentStoreAddress;
    private bool _productInStock;
    private string _availableShopsForPickup;
    private bool _isBlockShopsAvailable;
    private bool _addToCardButtonVisible;
    private double _itemsInCartCount;
    private string _description;
    private bool _descriptionVisible;
    /// <summary>
    /// Starts with the expand label, which matches the collapsed list.
    /// </summary>
    private string _allCharacteristicsString = "Смотреть все";
    private bool _allCharacteristicsButtonVisible;
    private List<CharacteristicItemViewModel> _allCharacteristics = new();
    private ObservableRangeCollection<CharacteristicItemViewModel> _characteristics = new();
    private ObservableRangeCollection<ProductModificationItemViewModel> _modifications = new();
    private ObservableRangeCollection<ProductGluingRowViewModel> _gluingRows = new();
    private List<AvailableShop> _availableShops = new();
    private string _brandName;
    private string _category;
    /// <summary>
    /// True only while LoadProductDetail runs InitProductAsync. The finally block clears it even if
    /// initialization throws.
    /// </summary>
    private bool _initializing;
    private bool _isSaleActive;
    private bool _isWeightInfoVisible;
    private bool _isShowAdultSnack;
    private bool _isBadHabitSnack;
    private string _manualInputQty = string.Empty;
    private bool _isChangeQtyVisible;

    /// <summary>
    /// Each OpenWeightInfo creates a new token. HideWeightInfo cancels it, so the pending 5 s timer
    /// does nothing when it ends.
    /// </summary>
    private CancellationTokenSource _weightMessageToken;
    /// <summary>
    /// OnChangeQtySetVisible cancels and replaces this token each time, so only the newest 3 s
    /// timer can hide the quantity changer.
    /// </summary>
    private CancellationTokenSource _changeQtyTimerToken;
    private readonly Parameter _parameter;
    private readonly Lanmerio.Common.Ecom.Cart.Cart _cart;
    private readonly IUserContext _userContext;
    private readonly IAdminContext _adminContext;
    private readonly ILoginManager _loginManager;
    private readonly IEcomContext _ecomContext;
    private readonly IEcomImageLinkProvider _ecomImageLinkProvider;
    private readonly ICurrentStoreSelectDialog _currentStoreSelectDialog;
    private readonly IProductsRepository _productsRepository;
    private readonly IDataBroker _dataBroker;
    private readonly DefaultErrorTranslator _errorTranslator;
    private readonly Func<ProductModification, ICollection<IDisposable>, ProductModificationItemViewModel> _viewModelFactory;
    private readonly Func<Product, FavoritesButtonViewModel> _favoritesButtonViewModelFactory;
    private FavoritesButtonViewModel _favoritesButtonViewModel;
    private readonly ReviewCheckAddingService _reviewCheckAddingService;
    private readonly Func<Product, SubscribeProductButtonViewModel> _waitListButtonViewModelFactory;
    private readonly CheckProductUseCase _checkUseCase;
    private readonly ManualQtyHandler _manualQtyHandler;
    private ObservableRangeCollection<Review>? _reviews;
    private Rate? _rate;
    private bool _reviewingIsAllowed;
    private readonly Func<ProductDetailsNutrientsElementViewModel.Parameter, ProductDetailsNutrientsElementViewModel> _nutrientsVMFactory;
    private SubscribeProductButtonViewModel _waitListButtonViewModel;
    private VisualState _state;
    
    /// <summary>
    /// Cart deeplink with an empty argument.
    /// </summary>
    public Deeplink LinkToCart { get; } = new Deeplink(DeeplinkType.Cart, string.Empty);
    public UICommand<BrokerToken> NavigateToCategoryCommand { get; } = new();
    public UICommand<ProductsViewModel.Parameter> NavigateToProductsByBrandCommand { get; } = new();
    public UICommand CloseProductDetailsCommand { get; } = new();
    public UICommand ShowQtyDialogCommand { get; } = new();
    public UICommand AddReviewCommand { get; } = new();
    public UICommand<AddReviewViewModel.Parameter> NavigateToAddReviewCommand { get; } = new();
    public UICommand<ProductReviewsViewModel.Parameter> OpenReviewsCommand { get; } = new();
    public UICommand<ProductDetailsViewModel.Parameter> NavigateToProductCommand { get; } = new();
    public UICommand<InfoPageViewModel.Parameter> OpenInternalDocumentCommand { get; } = new();
    public UICommand<string> OpenPageInBrowserCommand { get; } = new();
    public UICommand<ProductDetailsNutrientsElementViewModel> ShowNutrientsCommand { get; } = new();
    public UICommand ShowAllCharacteristicsCommand { get; } = new();
    
    public ProductDetailsViewModel(
        Parameter parameter,
        Lanmerio.Common.Ecom.Cart.Cart cart,
        IAdminContext adminContext, 
        IUserContext userContext, 
        ILoginManager loginManager, 
        IEcomImageLinkProvider ecomImageLinkProvider, 
        IEcomContext ecomContext, 
        ICurrentStoreSelectDialog curretnStoreSelectDialog,
        IProductsRepository productsRepository, 
        IDataBroker dataBroker, 
        DefaultErrorTranslator errorTranslator, 
        RecommendationsViewModel recommendations, 
        Func<ProductModification, ICollection<IDisposable>, ProductModificationItemViewModel> viewModelFactory,
        CheckProductUseCase checkUseCase,
        Func<Product, FavoritesButtonViewModel> favoritesButtonViewModelFactory,
        ManualQtyHandler manualQtyHandler,
        ReviewCheckAddingService reviewCheckAddingService,
        Func<ProductDetailsNutrientsElementViewModel.Parameter, ProductDetailsNutrientsElementViewModel> nutrientsVMFactory,
        Func<Product, SubscribeProductButtonViewModel> waitListButtonViewModelFactory)
    {
        _parameter = parameter;
        _cart = cart;
        _adminContext = adminContext;
        _userContext = userContext;
        _loginManager = loginManager;
        _ecomImageLinkProvider = ecomImageLinkProvider;
        _currentStoreSelectDialog = curretnStoreSelectDialog;
        _productsRepository = productsRepository;
        _dataBroker = dataBroker;
        _errorTranslator = errorTranslator;
        _ecomContext = ecomContext;
        _viewModelFactory = viewModelFactory;
        _checkUseCase = checkUseCase;
        _nutrientsVMFactory = nutrientsVMFactory;
        _favoritesButtonViewModelFactory = favoritesButtonViewModelFactory;
        _waitListButtonViewModelFactory = waitListButtonViewModelFactory;
        _manualQtyHandler = manualQtyHandler;
        _reviewCheckAddingService = reviewCheckAddingService;
        // Recommendations are tied to CloseDisposable and this screen, so their subscriptions end
        // when the screen closes.
        Recommendations = recommendations.Setup(CloseDisposable, this);
        // Starts with an empty collection, so NavigateToReviews and ReviewsNavigationParameter can
        // call Any or ToList before any reviews have loaded.
        Reviews = new ObservableRangeCollection<Review>();

        // Toggles the characteristics list between collapsed and expanded. It does nothing when
        // there are CharacteristicsLimit items or fewer. Example: with 8 items and 5 shown, the
        // count equals 5, so the label becomes the collapse text and all 8 are shown. On the next
        // press the count is 8, so the label goes back to the expand text and only the first 5 are
        // shown.
        ShowAllCharacteristicsCommand
            .Subscribe(_ =>
            {
                if (AllCharacteristics.Count <= CharacteristicsLimit)
                {
                    return;
                }

                // The label is chosen from the count before ReplaceRange changes it, so the label
                // and the new contents follow the same branch.
                AllCharacteristicsString = Characteristics.Count == CharacteristicsLimit ? "Свернуть" : "Смотреть все";
                Characteristics.ReplaceRange(Characteristics.Count == CharacteristicsLimit
                    ? AllCharacteristics
                    : AllCharacteristics.TakeSafe(CharacteristicsLimit));
            })
            .AddTo(CloseDisposable);

        // AddReview runs through PerformDebouncingTask, and the subscription ends with the screen.
        AddReviewCommand
            .PerformDebouncingTask(AddReview)
            .Subscribe()
            .AddTo(CloseDisposable);
    }

    /// <summary>
    /// An unauthorized user is sent to login and nothing else happens. Otherwise the screen shows
    /// progress while the review service checks whether this product's GimaId can be reviewed on
    /// the channel that OfflinePurchase selects. The add-review screen opens only when the check
    /// returns true, and the state goes back to Default either way.
    /// </summary>
    private async Task AddReview()
    {
        if (!_userContext.Authorized)
        {
            // Starts the login flow and returns at once; adding the review does not continue after
            // login in this method.
            _loginManager.LoginAsync(false, true);
            return;
        }
        
        
        State = VisualState.InProgress;
        if (await _reviewCheckAddingService.CanAddReview(
                _product?.GimaId, 
                _parameter.OfflinePurchase ? Channel.Offline : Channel.Online))
        {
            NavigateToAddReviewCommand.Trigger(new AddReviewViewModel.Parameter(_product));
        }

        State = VisualState.Default;
    }

    public FavoritesButtonViewModel FavoritesButtonViewModel
    {
        get => _favoritesButtonViewModel;
        private set
        {
            if(Equals(_favoritesButtonViewModel, value))
                return;

            _favoritesButtonViewModel = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Builds the reviews screen input: the current product, Rate, a copy of Reviews taken with
    /// ToList, and the review to focus, plus the OfflinePurchase flag.
    /// </summary>
    public ProductReviewsViewModel.Parameter ReviewsNavigationParameter(Review? review)
    {
        var parameter = new ProductReviewsViewModel.Parameter(_product, Rate, Reviews.ToList(), review);
        parameter.OfflinePurchase = _parameter.OfflinePurchase;
        return parameter;
    }

    public AddReviewViewModel.Parameter AddReviewNavigationParameter => new AddReviewViewModel.Parameter(_product);

    public SubscribeProductButtonViewModel WaitListButtonViewModel
    {
        get => _waitListButtonViewModel;
        private set
        {
            if(Equals(_waitListButtonViewModel, value))
                return;

            _waitListButtonViewModel = value;
            RaisePropertyChanged();
        }
    }

    public VisualState State
    {
        get { return _state; }
        private set
        {
            if (_state == value)
                return;

            _state = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Like the other bindable properties here, the setter is private and raises PropertyChanged
    /// only when the value actually changes; strings are compared ordinally.
    /// </summary>
    public string ErrorTitle
    {
        get => _errorTitle;
        private set
        {
            if(string.Equals(_errorTitle, value, StringComparison.Ordinal))
                return;

            _errorTitle = value;
            RaisePropertyChanged();
        }
    }

    public string ErrorMessage
    {
        get => _errorMessage;
        private set
        {
            if(string.Equals(_errorMessage, value, StringComparison.Ordinal))
                return;

            _errorMessage = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Read live from the user context. This class raises no change notification for it.
    /// </summary>
    public bool IsAuthorized => _userContext.Authorized;
    
    public string CloseString => "Свернуть";
    
    /// <summary>
    /// The three cashback visibility properties depend on whether this list contains Cashback, so a
    /// new list notifies them too.
    /// </summary>
    public List<Lanmerio.Common.Ecom.Extensions.ProductBadge> VisibleBadges
    {
        get { return _visibleBadges; }
        private set
        {
            if(Equals(_visibleBadges, value))
                return;

            _visibleBadges = value;
            RaisePropertyChanged(nameof(IsDelayedCashbackBadgeVisible));
            RaisePropertyChanged(nameof(IsDelayedCashbackTextVisible));
            RaisePropertyChanged(nameof(IsCashbackBadgeVisible));
            RaisePropertyChanged();
        }
    }

    public List<string> ImageUrls
    {
        get { return _imageUrls; }
        private set
        {
            if(Equals(_imageUrls, value))
                return;

            _imageUrls = value;
            RaisePropertyChanged();
        }
    }

    public string Title
    {
        get { return _title; }
        private set
        {
            if (string.Equals(_title, value, StringComparison.Ordinal))
                return;

            _title = value;
            RaisePropertyChanged();
        }
    }

    public string OldPrice
    {
        get { return _oldPrice; }
        private set
        {
            if(string.Equals(_oldPrice, value, StringComparison.Ordinal))
                return;

            _oldPrice = value;
            RaisePropertyChanged();
        }
    }

    public string DiscountValue
    {
        get { return _discountValue; }
        private set
        {
            if(string.Equals(_discountValue, value, StringComparison.Ordinal))
                return;

            _discountValue = value;
            RaisePropertyChanged();
        }
    }

    public string CashbackAmount
    {
        get { return _cashbackAmount; }
        private set
        {
            if(string.Equals(_cashbackAmount, value, StringComparison.Ordinal))
                return;

            _cashbackAmount = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// The same three cashback visibility properties depend on this flag, so a change notifies them
    /// as well.
    /// </summary>
    public bool IsDelayedCashback
    {
        get { return _isDelayedCashback; }
        private set
        {
            if (_isDelayedCashback == value)
                return;

            _isDelayedCashback = value;
            RaisePropertyChanged(nameof(IsDelayedCashbackBadgeVisible));
            RaisePropertyChanged(nameof(IsDelayedCashbackTextVisible));
            RaisePropertyChanged(nameof(IsCashbackBadgeVisible));
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Each read creates a new LinkedText. Tapping the linked phrase opens the loyalty policy info
    /// page through OpenInternalDocumentCommand.
    /// </summary>
    public LinkedText DelayedCashbackText =>
        new LinkedText(
            "Баллы за этот товар станут активны через 14 дней после покупки в соответствии с правилами программы лояльности",
            "программы лояльности",
            () => OpenInternalDocumentCommand.Trigger(new InfoPageViewModel.Parameter(InfoType.LoyaltyPolicy)));

    /// <summary>
    /// The delayed-cashback note shows only with the delayed badge, and only while stamps are not
    /// shown.
    /// </summary>
    public bool IsDelayedCashbackTextVisible => IsDelayedCashbackBadgeVisible && !ShouldDisplayStamps;

    public bool IsDelayedCashbackBadgeVisible =>
        VisibleBadges.Contains(Lanmerio.Common.Ecom.Extensions.ProductBadge.Cashback) && IsDelayedCashback;

    /// <summary>
    /// When Cashback is in VisibleBadges, exactly one of the two cashback badges is visible,
    /// depending on IsDelayedCashback. Without Cashback, neither is.
    /// </summary>
    public bool IsCashbackBadgeVisible =>
        VisibleBadges.Contains(Lanmerio.Common.Ecom.Extensions.ProductBadge.Cashback) && !IsDelayedCashback;

    public string StampsAmount
    {
        get { return _stampsAmount; }
        private set
        {
            if(string.Equals(_stampsAmount, value, StringComparison.Ordinal))
                return;

            _stampsAmount = value;
            RaisePropertyChanged();
        }
    }

    public string NPlusOneText
    {
        get { return _nPlusOneText; }
        private set
        {
            if(string.Equals(_nPlusOneText, value, StringComparison.Ordinal))
                return;

            _nPlusOneText = value;
            RaisePropertyChanged();
        }
    }

    public bool IsNPlusOneBadgeSmall
    {
        get { return _isNPlusOneBadgeSmall; }
        private set
        {
            if(_isNPlusOneBadgeSmall == value)
                return;

            _isNPlusOneBadgeSmall = value;
            RaisePropertyChanged();
        }
    }

    public string NewProductText => "новинка";
    public string ByLoyaltyProgramText => "по карте Pelnovex";
    public string OkEmptyText => "Понятно";
    public string EmptyOffersText => "Скоро появятся новые предложения";

    public string DiscountEndDate
    {
        get { return _discountEndDate; }
        private set
        {
            if(string.Equals(_discountEndDate, value, StringComparison.Ordinal))
                return;

            _discountEndDate = value;
            RaisePropertyChanged();
        }
    }

    public bool IsLoyaltyProgramDiscount
    {
        get { return _isLoyaltyProgramDiscount; }
        private set
        {
            if(_isLoyaltyProgramDiscount == value)
                return;

            _isLoyaltyProgramDiscount = value;
            RaisePropertyChanged();
        }
    }

    public string UnitTypeText
    {
        get { return _unitTypeText; }
        private set
        {
            if(string.Equals(_unitTypeText, value, StringComparison.Ordinal))
                return;

            _unitTypeText = value;
            RaisePropertyChanged();
        }
    }

    public bool UnitTypeInfoButtonVisible
    {
        get { return _unitTypeInfoButtonVisible; }
        private set
        {
            if (_unitTypeInfoButtonVisible == value)
                return;

            _unitTypeInfoButtonVisible = value;
            RaisePropertyChanged();
        }
    }

    public string Price
    {
        get { return _price; }
        private set
        {
            if(string.Equals(_price, value, StringComparison.Ordinal))
                return;

            _price = value;
            RaisePropertyChanged();
        }
    }

    public string StockInfo
    {
        get { return _stockInfo; }
        private set
        {
            if(string.Equals(_stockInfo, value, StringComparison.Ordinal))
                return;

            _stockInfo = value;
            RaisePropertyChanged();
        }
    }

    public string CurrentStoreAddress
    {
        get { return _currentStoreAddress; }
        private set
        {
            if(string.Equals(_currentStoreAddress, value, StringComparison.Ordinal))
                return;

            _currentStoreAddress = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// CanAddToCart and IsAddToCartButtonHighlighted both read this value, so they are notified
    /// along with it.
    /// </summary>
    public bool ProductInStock
    {
        get { return _productInStock; }
        private set
        {
            if (_productInStock == value)
                return;

            _productInStock = value;
            RaisePropertyChanged(nameof(CanAddToCart));
            RaisePropertyChanged(nameof(IsAddToCartButtonHighlighted));
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// A count of zero or less shows the plain to-cart text. Otherwise the quantity, formatted by
    /// ProductsConverter for the product's unit type, is appended. The default unit type is used
    /// when no product or price is loaded.
    /// </summary>
    public string AddToCartButtonTitle
    {
        get
        {
            if (ItemsInCartCount <= 0) return "В корзину";
            return "В корзине " + ProductsConverter.FromProductToQty(ItemsInCartCount, _product?.Price?.UnitType ?? default, true, true);
        }
    }
    
    public string ToCartText => "В корзину";
    public string HaventInThisShop => "Нет в этом магазине";
    public string NotifyWhenGoodsArriveText => "Сообщим о поступлении товара";

    public string AvailableShopsForPickup
    {
        get { return _availableShopsForPickup; }
        private set
        {
            if(string.Equals(_availableShopsForPickup, value, StringComparison.Ordinal))
                return;

            _availableShopsForPickup = value;
            RaisePropertyChanged(nameof(IsAvailableShopsForPickup));
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// True for any non-empty pickup text.
    /// </summary>
    public bool IsAvailableShopsForPickup => !string.IsNullOrEmpty(AvailableShopsForPickup);

    public bool IsBlockShopsAvailable
    {
        get { return _isBlockShopsAvailable; }
        private set
        {
            if(_isBlockShopsAvailable == value)
                return;

            _isBlockShopsAvailable = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Formats the quantity the same way as the suffix of AddToCartButtonTitle.
    /// </summary>
    public string ItemsInCartCountPresentation => ProductsConverter.FromProductToQty(ItemsInCartCount, _product?.Price?.UnitType ?? default, true, true);
    /// <summary>
    /// Formatted with the "C2" format: currency with two decimals, in the current culture.
    /// </summary>
    public string TotalPrice => CalculateTotalPrice(ItemsInCartCount).ToString("C2");

    /// <summary>
    /// Requires stock and the cart's permission for this product id; -1 is passed when no product
    /// is loaded. Cart events do not update this automatically, so OnItemCountChanged and
    /// OnCartChanged raise it themselves.
    /// </summary>
    public bool CanAddToCart => ProductInStock && _cart.CanBeAdded(_product?.Id ?? -1);
    public bool CanRemove => ItemsInCartCount > 0;

    public bool AddToCardButtonVisible
    {
        get { return _addToCardButtonVisible; }
        private set
        {
            if(_addToCardButtonVisible == value)
                return;

            _addToCardButtonVisible = value;
            RaisePropertyChanged();
        }
    }
    
    /// <summary>
    /// Private, but the button title, presentation text, total price, CanRemove and ProductOffer
    /// are all built from it, so its setter notifies all five. The double is compared exactly.
    /// </summary>
    private double ItemsInCartCount
    {
        get { return _itemsInCartCount; }
        set
        {
            if(_itemsInCartCount == value)
                return;

            _itemsInCartCount = value;
            RaisePropertyChanged(nameof(AddToCartButtonTitle));
            RaisePropertyChanged(nameof(ItemsInCartCountPresentation));
            RaisePropertyChanged(nameof(TotalPrice));
            RaisePropertyChanged(nameof(CanRemove));
            RaisePropertyChanged(nameof(ProductOffer));
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Requires the stamps display and the admin informer flag. Comparing with == true treats a
    /// missing config as false.
    /// </summary>
    public bool ShouldDisplayStampsInformer => ShouldDisplayStamps && _adminContext.AppConfig?.StampsConfig?.ProductDetailsInformerAvailable == true;

    /// <summary>
    /// Needs the admin flag and a product whose stamp count is above zero. A null Collectible or
    /// Stamps makes the comparison false.
    /// </summary>
    public bool ShouldDisplayStamps => _adminContext.AppConfig?.StampsConfig?.ShowStampsToCurrentUser == true
        && _product?.Collectible?.Stamps > 0;

    /// <summary>
    /// Null when there is no stamps config. A well-formed absolute URL opens in the browser; any
    /// other value is passed to the info page as a document identifier.
    /// </summary>
    public LinkedText? StampsInformerText => _adminContext.AppConfig?.StampsConfig?.ProductDetailsInformerLinkedText(url =>
    {
        if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
        {
            OpenPageInBrowserCommand.Trigger(url);
            return;
        }

        OpenInternalDocumentCommand.Trigger(new InfoPageViewModel.Parameter(url));
    });
    
    public string DescriptionString => "Описание";
    public string CharacteristicString => "Характеристики";
    /// <summary>
    /// A missing Rate counts as 0 reviews. GrammarHelper picks one of the three noun forms to match
    /// the count.
    /// </summary>
    public string ReviewCountText => $"{Rate?.ReviewsCount ?? 0} {GrammarHelper.DeclineNoun(Rate?.ReviewsCount ?? 0, "отзыв", "отзыва", "отзывов")}";
    public string ReviewsTitle => "Отзывы о товаре";
    public string ShowAllReviewsButtonTitle => "Все";
    public string AddReviewButtonTitle => "Написать отзыв";
    public string NoReviewsText => "У этого товара еще нет отзывов, будьте первыми!";
    public string NoReviewsShortText => "Нет отзывов";

    public string AllCharacteristicsString
    {
        get { return _allCharacteristicsString; }
        private set
        {
            if(string.Equals(_allCharacteristicsString, value, StringComparison.Ordinal))
                return;

            _allCharacteristicsString = value;
            RaisePropertyChanged();
        }
    }

    public bool AllCharacteristicsButtonVisible
    {
        get { return _allCharacteristicsButtonVisible; }
        private set
        {
            if (_allCharacteristicsButtonVisible == value)
                return;

            _allCharacteristicsButtonVisible = value;
            RaisePropertyChanged();
        }
    }

    public string Description
    {
        get { return _description; }
        private set
        {
            if(string.Equals(_description, value, StringComparison.Ordinal))
                return;

            _description = value;
            RaisePropertyChanged();
        }
    }

    public bool DescriptionVisible
    {
        get { return _descriptionVisible; }
        private set
        {
            if (_descriptionVisible == value)
                return;

            _descriptionVisible = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// The full list. Characteristics holds the part currently shown: either the first
    /// CharacteristicsLimit items or all of them.
    /// </summary>
    public List<CharacteristicItemViewModel> AllCharacteristics
    {
        get => _allCharacteristics;
        private set
        {
            if (Equals(_allCharacteristics, value)) return;

            _allCharacteristics = value;
            RaisePropertyChanged();
        }
    }

    public ObservableRangeCollection<CharacteristicItemViewModel> Characteristics
    {
        get { return _characteristics; }
        private set
        {
            if (Equals(_characteristics, value)) return;

            _characteristics = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Besides the public name, the change is raised under the qualified name of the explicitly
    /// implemented interface property. The two properties that compare counts with this collection
    /// are notified as well.
    /// </summary>
    public ObservableRangeCollection<ProductModificationItemViewModel> Modifications
    {
        get { return _modifications; }
        private set
        {
            if (Equals(_modifications, value))
                return;

            _modifications = value;
            RaisePropertyChanged("Lanmerio.Common.Ecom.Products.Modifications.IModificationsViewModel.Modifications");
            RaisePropertyChanged(nameof(IsAllModificationsSeleted));
            RaisePropertyChanged(nameof(IsAddToCartButtonHighlighted));
            RaisePropertyChanged();
        }
    }

    public ObservableRangeCollection<ProductGluingRowViewModel> GluingRows
    {
        get { return _gluingRows; }
        private set
        {
            if (Equals(_gluingRows, value))
                return;

            _gluingRows = value;
            RaisePropertyChanged();
        }
    }

    public List<AvailableShop> AvailableShops
    {
        get { return _availableShops; }
        private set
        {
            if (Equals(_availableShops, value))
                return;

            _availableShops = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// The interface exposes the same collection as the public Modifications property.
    /// </summary>
    IReadOnlyList<IModificationItemViewModel> IModificationsViewModel.Modifications => Modifications;

    public string BrandName
    {
        get { return _brandName; }
        private set
        {
            if(string.Equals(_brandName, value, StringComparison.Ordinal))
                return;

            _brandName = value;
            RaisePropertyChanged();
        }
    }

    public string BrandString => "Бренд";

    public string Category
    {
        get { return _category; }
        private set
        {
            if(string.Equals(_category, value, StringComparison.Ordinal))
                return;

            _category = value;
            RaisePropertyChanged();
        }
    }

    public string CategoryString => "Категория";

    public string EmptyGoodsTitle => "Скоро появятся новые предложения";
    
    public bool IsSaleActive
    {
        get { return _isSaleActive; }
        private set
        {
            if (_isSaleActive == value)
                return;

            _isSaleActive = value;
            RaisePropertyChanged();
        }
    }

    public bool IsWeightInfoVisible
    {
        get { return _isWeightInfoVisible; }
        private set
        {
            if (_isWeightInfoVisible == value)
                return;

            _isWeightInfoVisible = value;
            RaisePropertyChanged();
        }
    }

    public bool IsShowAdultSnack
    {
        get { return _isShowAdultSnack; }
        private set
        {
            if (_isShowAdultSnack == value)
                return;

            _isShowAdultSnack = value;
            RaisePropertyChanged();
        }
    }

    public bool IsBadHabitSnack
    {
        get { return _isBadHabitSnack; }
        private set
        {
            if (_isBadHabitSnack == value)
                return;

            _isBadHabitSnack = value;
            RaisePropertyChanged();
        }
    }

    public string AgeSnackInfoText => "Продажа товара возможна только для лиц старше 18 лет при наличии документа, удостоверяющего личность.";
    public string PickupSnackInfoText => "Только самовывоз из магазина с оплатой при получении.";
    public string BadHabitSnackInfoText => "Этот продукт не исключает риски для здоровья и вызывает зависимость";

    public string QtyDialogTitle => "Количество товара";
    public string QtyDialogClose => "Закрыть";
    public string QtyDialogDone => "Готово";

    /// <summary>
    /// Public setter: both the view and the manual-quantity methods below write this text.
    /// </summary>
    public string ManualInputQty
    {
        set
        {
            if (string.Equals(_manualInputQty, value, StringComparison.Ordinal)) return;
                _manualInputQty = value;
            RaisePropertyChanged();
        }
        get { return _manualInputQty;}
    }

    public bool IsChangeQtyVisible
    {
        get { return _isChangeQtyVisible; }
        private set
        {
            if(_isChangeQtyVisible == value)
                return;

            _isChangeQtyVisible = value;
            RaisePropertyChanged();
        }
    }

    public string WeightInfoText =>
        "Этот товар мы взвешиваем, исходя из выбранного Вами веса. Итоговая стоимость может быть изменена как в большую, так и в меньшую сторону и будет отображена в товарном чеке";
    
    public AttributedText NoMoreGoods => new AttributedText("Товар закончился!");
    /// <summary>
    /// Emits null each time the quantity changer hides.
    /// </summary>
    public IObservable<AttributedText> ShowTooltipCommand => _showTooltip;
    /// <summary>
    /// Each subscriber gets its own 300 ms Debounce, so a burst of signals gives only the last one,
    /// after 300 ms of quiet.
    /// </summary>
    public IObservable<Unit> OpenCartCommand => _openCart.Debounce(300);

    /// <summary>
    /// Built anew on each read from the loaded product, the current count and the chosen
    /// modification values, so a product must already be loaded.
    /// </summary>
    private ProductOffer ProductOffer => _product.CreateOffer(ItemsInCartCount, _selectedModifications.Select(c => c.Value).ToList());
    
    public string ErrorButtonTitle => "Повторить";

    public RecommendationsViewModel Recommendations { get; }

    private bool _isWarningVisible;
    public bool IsWarningVisible
    {
        get { return _isWarningVisible; }
        private set
        {
            if(_isWarningVisible == value)
                return;

            _isWarningVisible = value;
            RaisePropertyChanged();
        }
    }
    
    private bool _isNotAvaliableInCurrentShopVisible;
    public bool IsNotAvaliableInCurrentShopVisible
    {
        get { return _isNotAvaliableInCurrentShopVisible; }
        private set
        {
            if(_isNotAvaliableInCurrentShopVisible == value)
                return;

            _isNotAvaliableInCurrentShopVisible = value;
            RaisePropertyChanged();
        }
    }

    public string WarningMessage => "Выберите цвет и укажите размер для добавления в корзину!";

    /// <summary>
    /// A missing Stock counts as available. The button is highlighted only if all three conditions
    /// hold.
    /// </summary>
    public bool IsAddToCartButtonHighlighted => CanAddToCart && IsAllModificationsSeleted && _product?.Stock?.NotAvailable != true;
    /// <summary>
    /// With no modifications both counts are 0, so this is true. Because the dictionary is keyed by
    /// code, a second choice for the same modification does not raise the count.
    /// </summary>
    private bool IsAllModificationsSeleted => _selectedModifications.Count == Modifications.Count;
    string IYandexMetricaScreenViewModel.ScreenNameForBaseEvents => "";
    /// <summary>
    /// The analytics screen name is "Item_" followed by the product title, and an empty title when
    /// no product is loaded.
    /// </summary>
    string IYandexMetricaScreenViewModel.ScreenName => $"Item_{_product?.Title}";

    /// <summary>
    /// Order matters here. The parameter is checked first. Then store changes are wired to reload
    /// the product, and the product is loaded or taken from the parameter. Only after that are cart
    /// events followed and the nutrients element built, because both read _product. The age gate
    /// comes last and may close the screen.
    /// </summary>
    public override async Task Start()
    {
        await base.Start();
        if (_parameter.Product == null &&
            string.IsNullOrWhiteSpace(_parameter.ProductCode) &&
            string.IsNullOrWhiteSpace(_parameter.GimaId))
        {
            throw new InvalidOperationException("Empty product, code and gima id");
        }

        // Each ActiveStore change reloads the product for the new store through
        // PerformSamplingTask, and the subscription ends with the screen.
        _ecomContext
            .OnPropertyChanges(x => x.ActiveStore)
            .PerformSamplingTask(_ => LoadProductDetail())
            .Subscribe()
            .AddTo(CloseDisposable);
        
        // Each time the quantity changer hides, the tooltip gets a null value.
        this.OnPropertyChanges(x => x.IsChangeQtyVisible)
            .Where(x => !x)
            .Subscribe(_ => _showTooltip.OnNext(null))
            .AddTo(CloseDisposable);
        
        // A supplied product is shown as it is, without a fetch; otherwise it is loaded by code
        // and GimaId.
        if (_parameter.Product != null)
        {
            await InitProductAsync(_parameter.Product);
        }
        else
        {
            await LoadProductDetail();
        }

        // The count in the cart follows the cart, changed here or elsewhere.
        Observable.FromEvent<Action<ProductOffer>, ProductOffer>(h => _cart.ItemCountChanged += h, h => _cart.ItemCountChanged -= h)
            .Subscribe(OnItemCountChanged)
            .AddTo(CloseDisposable);
        // Sets the count to zero when this product has left the cart; quantity changes come
        // through OnItemCountChanged.
        _cart.CartChanged
            .Subscribe(_ => OnCartChanged())
            .AddTo(CloseDisposable);
        
        // Built from the loaded product's EnergyValue. It is added to ElementViewModels and
        // started, then passed to the view through ShowNutrientsCommand.
        var nutrientsElementVM = _nutrientsVMFactory(new ProductDetailsNutrientsElementViewModel.Parameter(_product?.EnergyValue));
        ElementViewModels.Add(nutrientsElementVM);
        await nutrientsElementVM.Start();
        ShowNutrientsCommand.Trigger(nutrientsElementVM);
        // Only an earlier Yes skips the dialog for an adult product. NotSelected or No closes the
        // screen and leaves the state at InProgress; agreeing puts it back to Default.
        if (_ecomContext.AgeGateAgreement != AgreeState.Yes && _product?.IsAdult == true)
        {
            State = VisualState.InProgress;
            var agreeState = await _currentStoreSelectDialog.ShowAgeGateDialogAsync();
            if (agreeState is AgreeState.NotSelected or AgreeState.No)
            {                    
                CloseProductDetailsCommand.Trigger();
                return;
            }

            State = VisualState.Default;
        }
    }

    /// <summary>
    /// Fetches the product for the active store's id with GimaId and the channel string. On success
    /// it passes the product to InitProductAsync with _initializing set; on failure the error
    /// translator fills the error title and message.
    /// </summary>
    private async Task LoadProductDetail()
    {
        State = VisualState.InProgress;

        // The supplied product's code wins over ProductCode. When neither exists the code is null
        // and only GimaId identifies the product.
        var productCode = _parameter.Product?.Code ?? _parameter.ProductCode;
        var storeId = _ecomContext.ActiveStore.Id;
        // Deconstructs the repository result into the success flag, an unused failure flag, the
        // product and the error.
        var (isSuccess, _, product, error) = await _productsRepository.GetProductDetailAsync(productCode, storeId,
            _parameter.GimaId, _parameter.OfflinePurchase ? "offline" : "online");

        if (isSuccess)
        {
            try
            {
                _initializing = true;
                await InitProductAsync(product);
            }
            finally
            {
                _initializing = false;
            }
        }
        else
        {
            (ErrorTitle, ErrorMessage) = _errorTranslator.Translate(error);
        }

        // Example: a NoDataError gives Empty and its own layout, while any other error gives Error
        // with the retry button.
        State = isSuccess
            ? VisualState.Default
            : error is NoDataError ? VisualState.Empty : VisualState.Error;
    }

    /// <summary>
    /// A null shop quantity counts as 0. Whether a fraction is shown is decided by
    /// IsNeedToShowFractionPartOnStock.
    /// </summary>
    public string FromShopToQty(AvailableShop shop)
    {
        return ProductsConverter.FromProductToQty(shop.Qty ?? 0, _product?.Price?.UnitType ?? default, false, IsNeedToShowFractionPartOnStock(shop.Qty));
    }

    private bool IsNeedToShowFractionPartOnStock(double? qty)
    {
        var qtyDouble = qty ?? 0;
        // The fraction is shown only for kilogram or per-100-gram units when the quantity is more
        // than 0.001 away from a whole number. Example: 2.5 kg gives true; 3.0004 kg gives false;
        // 2.5 of a piece unit gives false.
        return _product?.Price?.UnitType is ProductUnitType.Kilogramm or ProductUnitType.Gram_100 && Math.Abs(qtyDouble - Math.Round(qtyDouble)) > 0.001;
    }

    /// <summary>
    /// Builds one request with an alternatives block and a related block, both keyed by the active
    /// store id and the product's GimaId. Loading it is not awaited.
    /// </summary>
    private void SetupRecommendations(Product product)
    {
        var storeId = _ecomContext.ActiveStore.Id.ToString();
        var sku = product.GimaId;
        
        var request = new RecommendationBuilder()
            .AddAlternative("Похожие товары", "productcard_alternatives", storeId, sku)
            .AddRelated("С этим товаром покупают", "productcard_related", storeId, sku)
            .Build();

        Recommendations
            .Load(request)
            .SafeFireAndForget();
    }

    /// <summary>
    /// Builds a selector row for each gluing property. Each sibling product gets a score: how many
    /// of its property values equal the current product's value for the same property. Each
    /// distinct value in a row goes to the highest-scoring product that has it, and its state comes
    /// from propertyCount minus that score. Example: with color and size, current A is red M, B is
    /// red L, C is blue M, D is blue L. A scores 2, B and C score 1, D scores 0. So blue goes to C,
    /// L goes to B, and A's values get difference 0.
    /// </summary>
    private IEnumerable<ProductGluingRowViewModel> ArrangeGluings(List<GluingProperty> props)
    {
        // Lazy: it is sorted by SortOrder and grouped by property code each time it is enumerated,
        // both for Count and for the row loop. Groups follow the order in which each code first
        // appears after sorting.
        var groupedProps = props
            .OrderBy(p => p.SortOrder)
            .GroupBy(p => p.PropertyCode);

        var productCodes = props
            .GroupBy(p => p.ProductCode)
            .Select(g => g.Key);

        // Also lazy, so it is filtered again on each match check inside the scoring loop.
        var currentProductProps = props
            .Where(p => p.ProductCode == _product.Code);

        var matchDict = new Dictionary<string, int>();

        foreach (var productCode in productCodes)
        {
            var matchesCount = props.Where(p => p.ProductCode == productCode)
                .Count(p => currentProductProps.Any(prop => prop.PropertyCode == p.PropertyCode &&
                                                            prop.Value == p.Value));
            matchDict[productCode] = matchesCount;
        }

        // The number of distinct property codes. A product matching the current one on every
        // property therefore gets a difference of 0.
        var propertyCount = groupedProps.Count();

        var rows = new List<ProductGluingRowViewModel>();
        foreach (var propertyGroup in groupedProps)
        {
            var values = propertyGroup.
                GroupBy(g => g.Value)
                .Select(g => g
                    .OrderByDescending(p => matchDict[p.ProductCode])
                    .First())
                .OrderBy(p => p.SortOrder)
                .Select(p => new GluingValueViewModel(
                    p.Value,
                    p.ProductCode,
                    GluingValueStateExtensions.ToState(propertyCount - matchDict[p.ProductCode])));

            // The row title comes from the first entry of the property group.
            rows.Add(new ProductGluingRowViewModel(propertyGroup.First().Name, values));
        }

        return rows;
    }

    /// <summary>
    /// Returns 0 when there is no price. A per-100-gram price is multiplied by 10 before it is
    /// multiplied by the count. Example: a Gram_100 price of 50 with a count of 1.5 gives 50 × 10 ×
    /// 1.5 = 750.
    /// </summary>
    private double CalculateTotalPrice(double itemsInCartCount)
    {
        var price = _product?.Price;
        if (price == null)
            return 0;

        var singleItemPrice = price.UnitType == ProductUnitType.Gram_100
            ? price.Value * 10
            : price.Value;

        return itemsInCartCount * singleItemPrice;
    }
    
    /// <summary>
    /// Does nothing when Rate reports zero reviews or no reviews are loaded. Otherwise opens the
    /// reviews focused on the given review, or on the first one.
    /// </summary>
    public void NavigateToReviews(Review review = null)
    {
        if (Rate?.ReviewsCount == 0 || !Reviews.Any())
        {
            return;
        }
        OpenReviewsCommand.Trigger(ReviewsNavigationParameter(review ?? Reviews.First()));
    }
    
    /// <summary>
    /// Requires at least one category code and uses the last one. Its parameter is pushed into the
    /// data broker, and the broker's token is passed to the command.
    /// </summary>
    public void NavigateToProductsByCategory()
    {
        var lastCategory = _product.CategoryCodes.Last();
        NavigateToCategoryCommand.Trigger(_dataBroker.Push(new CatalogProductsViewModel.Parameter(
            lastCategory.Name,
            lastCategory.Code,
            ProductsToLoad.ByCategory,
            lastCategory.Id)));
    }

    public void NavigateToProductsByBrand() => NavigateToProductsByBrandCommand.Trigger(new ProductsViewModel.Parameter(_product));

    /// <summary>
    /// Only when the note is showing: hides it and cancels its pending timer.
    /// </summary>
    public void HideWeightInfo()
    {
        if (IsWeightInfoVisible)
        {
            IsWeightInfoVisible = false;
            _weightMessageToken.Cancel();
        }
    }

    /// <summary>
    /// Starts the note with a new token that HideWeightInfo can cancel. The call is
    /// fire-and-forget.
    /// </summary>
    public void OpenWeightInfo()
    {
        _weightMessageToken = new CancellationTokenSource();
        OpenWeightInfoAsync(_weightMessageToken.Token).SafeFireAndForget();
    }
    
    /// <summary>
    /// Records a product-view analytics event first, even for users who are not logged in. Then it
    /// sends such users to login. If the quantity changer is already open it does nothing. If the
    /// product is already in the cart it opens the changer instead of adding. Only otherwise does
    /// it add one item.
    /// </summary>
    public void AddToCart()
    {
        if (_product is not null)
        {
            AppAnalytics.Digenetica.ViewProduct(_product, _parameter.Breadcrumbs);
        }
        
        if (!_userContext.Authorized)
        {
            _loginManager.LoginAsync(false, true);
            return;
        }

        if (IsChangeQtyVisible)
        {
            return;
        }

        if (ItemsInCartCount > 0)
        {
            OnChangeQtySetVisible();
            return;
        }

        AddOneItemToCart();
    }
    
    public void AddOneItemToCart()
    {
        AddOneItemToCartAsync().SafeFireAndForget();
    }

    public void RemoveOneItemFromCart()
    {
        RemoveOneItemFromCartAsync().SafeFireAndForget();
    }

    /// <summary>
    /// Uses the first cart entry with this product id. Above one basket step it decreases the
    /// quantity by the product's step, or the entry's step when the product has none, and restarts
    /// the changer's timer. Otherwise it removes the entry, hides the changer and sets the count to
    /// 0 itself. Example: step 0.5 and count 1.5 → 1.0; count 0.5 → removed.
    /// </summary>
    private async Task RemoveOneItemFromCartAsync()
    {
        var productOffer = _cart.Items.FirstOrDefault(i => i.Id == _product.Id);
        if (productOffer is null)
        {
            return;
        }

        if (ItemsInCartCount > productOffer.BasketStep)
        {
            OnChangeQtySetVisible();
            await _cart.DecrementItemQty(productOffer, _product?.BasketStep ?? productOffer.BasketStep);
        }
        else
        {
            IsChangeQtyVisible = false;
            await _cart.RemoveItem(productOffer);
            ItemsInCartCount = 0;
        }
    }
    
    /// <summary>
    /// Products sold by the piece never show the weight note. Others show it for 5 s. The delay
    /// ignores the token, so cancellation is checked only after the full wait.
    /// </summary>
    private async Task OpenWeightInfoAsync(CancellationToken token)
    {
        if (_product.Price?.UnitType == ProductUnitType.Unit)
        {
            return;
        }

        IsWeightInfoVisible = true;
        await Task.Delay(5000);

        if (token.IsCancellationRequested)
        {
            return;
        }

        IsWeightInfoVisible = false;
    }

    /// <summary>
    /// Offers for other products only refresh CanAddToCart. With modifications, each combination is
    /// a separate cart entry with the same id, so the quantities are added up; for example entries
    /// of 1 and 2 give 3. Without modifications the offer's own Qty is used.
    /// </summary>
    private void OnItemCountChanged(ProductOffer productOffer)
    {
        if (productOffer.Id == _product.Id)
        {
            if (productOffer.SelectedModifications.Any())
            {
                ItemsInCartCount = _cart.Items.Where(c => c.Id == productOffer.Id)
                    .Sum(c => c.Qty);
                return;
            }
            else
            {
                ItemsInCartCount = productOffer.Qty;
            }
        }

        RaisePropertyChanged(nameof(CanAddToCart));
    }

    private void OnCartChanged()
    {
        // Only a missing entry changes the count here, to 0; quantities of entries still present
        // come from OnItemCountChanged.
        var offerInCart = _cart.Items.FirstOrDefault(i => i.Id == _product.Id);
        if (offerInCart is null)
        {
            ItemsInCartCount = 0;
        }
        RaisePropertyChanged(nameof(CanAddToCart));
    }

    /// <summary>
    /// Shows the changer and restarts its 3 s auto-hide. Cancelling the previous token keeps an
    /// older timer from hiding the changer early.
    /// </summary>
    private void OnChangeQtySetVisible()
    {
        IsChangeQtyVisible = true;
            
        _changeQtyTimerToken?.Cancel();
        _changeQtyTimerToken = new CancellationTokenSource();
        OnChangeQtySetVisibleAsync(_changeQtyTimerToken.Token).SafeFireAndForget();
    }
    
    private async Task OnChangeQtySetVisibleAsync(CancellationToken token)
    {
        // The delay ignores the token; a newer call is detected after the wait, and then the
        // changer stays visible.
        await Task.Delay(3000);
        if (token.IsCancellationRequested)
        {
            return;
        }
        IsChangeQtyVisible = false;
    }

    public void Retry()
    {
        // Runs the full load again without waiting for it.
        LoadProductDetail().SafeFireAndForget();
    }

    public void GluingValueSelected(GluingValueViewModel value)
    {
        // Choosing the current product's own value does nothing. Another value opens that product
        // in place of this screen in the back stack.
        if (value.ProductCode != _product.Code)
        {
            NavigateToProductCommand.Trigger(
                new Parameter(value.ProductCode)
                {
                    ReplaceLastInBackStack = true
                });
        }
    }

    /// <summary>
    /// Ignores a null value. Replaces any earlier choice for the modification's code and refreshes
    /// the button highlight. A color picker also switches the gallery to that value's images. The
    /// warning is cleared once every modification has a choice.
    /// </summary>
    public void WriteSelected(IModificationItemViewModel vmMod, ModificationValueViewModel vmVal)
    {
        var mod = vmMod.Modification;
        var value = vmVal.Value;
        if (value is null)
            return;

        if (_selectedModifications.ContainsKey(mod.Code))
        {
            _selectedModifications.Remove(mod.Code);
        }

        var modification = new SelectedModification(mod.Code, mod.Name, value);
        _selectedModifications.Add(mod.Code, modification);

        RaisePropertyChanged(nameof(IsAddToCartButtonHighlighted));
        
        if (mod.ViewType == ProductModificationViewType.ColorPicker)
            ImageUrls = vmVal.ImageUrls;
        
        if (IsAllModificationsSeleted)
            IsWarningVisible =  false;
    }

    /// <summary>
    /// Finds the cart entry that matches the current offer and normalizes the typed text against
    /// it. If the quantity is unchanged, only the text is reset to the cart quantity. Otherwise the
    /// quantity is changed using the offer's basket step, and a zero quantity removes the item
    /// first.
    /// </summary>
    public async Task OnChangeQtyDoneButtonClick()
    {
        var productOffer = _cart.GetFirst(ProductOffer);
        var newQty = _manualQtyHandler.NormalizeQtyIfNeeded(_manualInputQty, productOffer);

        // Doubles are compared with a tolerance: a typed 1.00001 against 1 counts as unchanged.
        if (Math.Abs(newQty - productOffer.Qty) < 0.0001)
        {
            ManualInputQty = productOffer.Qty.ToString();
            return;
        }

        if (Math.Abs(newQty) < 0.0001)
        {
            await _cart.RemoveItem(productOffer);
        }

        await _cart.ChangeItemQty(productOffer, newQty, ProductOffer.BasketStep);
        ManualInputQty = productOffer.Qty.ToString();
    }

    public void OnQtyEnteredManually(string newQtyWithAlias)
    {
        var productOffer = _cart.GetFirst(ProductOffer);
        // The handler works out the new text from the cart entry, the current text and the new
        // input.
        ManualInputQty = _manualQtyHandler.OnQtyEnteredManually(productOffer, ManualInputQty, newQtyWithAlias);
    }
}
