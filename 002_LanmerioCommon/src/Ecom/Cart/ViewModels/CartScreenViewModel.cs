/*
 * Backs the shopping cart screen. It mirrors the cart model into three observable lists: ordinary
 * items, adult items shown as a store reserve, and unavailable items. From the cart and the active
 * store it derives totals, weight and minimum-order rules and exposes them as bindable properties
 * and UI commands. Start wires the reactive pipelines, and cart, address, store and
 * receiving-method changes all funnel into UpdateStore, which refreshes the store, re-fetches the
 * cart through UpdateCartState and recomputes the delivery block, progress bar and warnings.
 * Computed properties read private backing values whose setters raise change notifications for
 * every dependent name. Checkout passes an optional pickup highlight, an address check, a forced
 * cart fetch and a stamps prompt before its command fires.
 */
#nullable enable

namespace Lanmerio.Common.Ecom.Cart.ViewModels
{
    using Lanmerio.Common.AdminTool;
    using Lanmerio.Common.Analytics;
    using Lanmerio.Common.Analytics.AppCenter;
    using Lanmerio.Common.Analytics.YandexAppMetrica;
    using Lanmerio.Common.Base;
    using Lanmerio.Common.Base.Errors;
    using Lanmerio.Common.Base.Errors.Domain;
    using Lanmerio.Common.Common;
    using Lanmerio.Common.Common.Binding;
    using Lanmerio.Common.Ecom.Address;
    using Lanmerio.Common.Ecom.Address.Models;
    using Lanmerio.Common.Ecom.AddressStoreSelection;
    using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
    using Lanmerio.Common.Ecom.Cart.Managers;
    using Lanmerio.Common.Ecom.Cart.StampsWithdraw;
    using static Lanmerio.Common.Ecom.Cart.StampsWithdrawViewModel;
    using Lanmerio.Common.Ecom.Products;
    using Lanmerio.Common.Ecom.Products.ViewModels;
    using Lanmerio.Common.Extensions;
    using Lanmerio.Common.Helpers;
    using Lanmerio.Common.InfoPages;
    using Lanmerio.Common.Logs;
    using Lanmerio.Common.Profile;
    using Lanmerio.Common.Profile.Orders;
    using Lanmerio.Common.Profile.Orders.Enums;
    using Lanmerio.Common.Profile.Orders.Models;
    using Lanmerio.Common.Profile.Orders.Services;
    using Lanmerio.Common.Recommendations;
    using Lanmerio.Common.Recommendations.Models;
    using Lanmerio.Common.Recommendations.ViewModels;
    using AsyncAwaitBestPractices;
    using CSharpFunctionalExtensions;
    using EBind;
    using ObservableLinq;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Maui.Devices;
    using Unit = System.Reactive.Unit;

    /// <summary>
    /// Implements the screen-analytics interface with the fixed name Cart, used both for base
    /// events and for screen events.
    /// </summary>
    public sealed class CartScreenViewModel : ScreenViewModel, IYandexMetricaScreenViewModel
    {
        /// <summary>
        /// Fired with the product code when an ordinary, reserved or unavailable row is tapped.
        /// </summary>
        public readonly UICommand<ProductDetailsViewModel.Parameter> NavigateToProductDetailsCommand = new();

        public readonly UICommand GoToCatalogCommand = new();

        /// <summary>
        /// Colour-coded progress outcome returned by GetProgressStatus. The last four members are
        /// aliases that share the values of the first four, so Free equals GreenFreeDelivery and
        /// SpendMore equals RedLessThanStoreMinPrice.
        /// </summary>
        public enum ProgressState
        {
            RedLessThanStoreMinPrice,
            OrangeIncreasePriceForFreeDelivery,
            OrangeOverweight,
            GreenFreeDelivery,
            Free = GreenFreeDelivery,
            SpendMore = RedLessThanStoreMinPrice,
            Overweight = OrangeOverweight,
            NoFreeService = OrangeIncreasePriceForFreeDelivery
        }

        private readonly Cart _cart;
        private readonly IEcomContext _ecomContext;
        private readonly IAdminContext _adminContext;
        private readonly DefaultErrorTranslator _errorTranslator;
        private readonly ManualQtyHandler _manualQtyHandler;
        private readonly ILogService _logService;
        private readonly IStoreService _storeService;
        private readonly RemoteCartService _remoteCartService;
        private readonly Favorites _favorites;
        private readonly IOrdersService _ordersService;
        private readonly IDataBroker _dataBroker;
        private readonly IRecommendationService _recommendationService;
        /// <summary>
        /// Triggered by the retry button. PerformTask in Start runs OnRetry from it, which is a
        /// non-forced cart reload.
        /// </summary>
        private readonly UICommand _retry = new();
        private readonly Subject<Unit> _clearCartCommand = new();
        /// <summary>
        /// Receives one value per resume. The constructor debounces it before the resumed-cart
        /// analytics event is reported.
        /// </summary>
        private readonly Subject<Unit> _sendAnalytics = new();
        /// <summary>
        /// Carries the forceRefresh flag for UpdateStore. Start feeds it through
        /// PerformSamplingTask, and address, receiving-method, store and count changes trigger it.
        /// </summary>
        private readonly UICommandStruct<bool> _updateStoreSubject = new();
        /// <summary>
        /// Replacement suggestions collected by CheckUnavailableItems and handed to the replacement
        /// screen by GoToReplacements. The 10 is only an initial capacity.
        /// </summary>
        private readonly List<ProductsReplacementViewModel.ReplacementData> _cachedReplacements = new(10);
        /// <summary>
        /// Row factories. The constructor builds the first lists with them, and RefreshItems
        /// rebuilds the lists on every cart change.
        /// </summary>
        private readonly Func<ProductOffer, CartItemViewModel> _itemFactory;
        private readonly Func<ProductOffer, CartItemUnavailableViewModel> _unavailableItemFactory;

        /// <summary>
        /// Sequence number for UpdateCartStateSilent. Each call increments it, and a call whose
        /// number is no longer the latest abandons its work. volatile keeps reads current across
        /// thread-pool continuations.
        /// </summary>
        private volatile int _cartUpdateRequestId;

        /// <summary>
        /// The screen starts in progress until the first cart load or the receive-method element's
        /// state settles it.
        /// </summary>
        private VisualState _state = VisualState.InProgress;
        private string _errorTitle = "Упс! Что-то пошло не так.";
        private string _errorMessage = "Небольшие технические проблемы,\nпопробуйте обновить экран.";
        private bool _isWarningVisible;
        private bool _isFavoritesAvailable;
        /// <summary>
        /// Backing field of LastCompletedOrder. Null means there is no completed or delivered order
        /// to offer for repeat on the empty screen.
        /// </summary>
        private OrderListModel? _isLastCompletedOrderAvailable;
        private bool _isFreeDeliveryOverweight;
        private bool _isOverweightWarningVisible;
        private string _warningMessage = "";
        private string _warningDescription = "";
        /// <summary>
        /// Null instead of a zero string when the cart has no items, so the count can be hidden.
        /// </summary>
        private string? _itemCount;
        private string _totalItemsPriceText = "Товары";
        private string _totalItemsWeightText = "Вес заказа";
        private string _totalItemsCountText = "";
        private string _receivingMethodPriceText = string.Empty;
        private string _deliveryPrice = string.Empty;
        private string _totalOrderPriceText = "Сумма заказа";
        private string _totalPriceText = "Общая стоимость";
        public string TotalDiscountTitle { get; } = "Скидка";
        public string TotalInCartTitle { get; } = "Товары в заказе";
        public string TotalReservedTitle { get; } = "Резерв в магазине";
        public string QtyDialogTitle = "Количество товара";
        public string QtyDialogClose = "Закрыть";
        public string QtyDialogDone = "Готово";
        public bool IsInputViewVisible { get; set; }
        /// <summary>
        /// Discounted total over all cart items. It drives minimum-order, pickup, free-delivery and
        /// progress calculations.
        /// </summary>
        private decimal _totalItemsPriceValue;
        /// <summary>
        /// Total at old prices where an old price exists. Together with TotalDiscountValue it gives
        /// the order total and the grand total.
        /// </summary>
        private decimal _totalItemsPriceValueIgnoreDiscount;
        private decimal _totalDiscountValue;
        private decimal _totalItemsWeightValue;

        /// <summary>
        /// Old-price subtotals for adult (reserved) items and for ordinary items, shown in the
        /// expandable breakdown.
        /// </summary>
        private decimal _totalReservedItemsPriceValue;
        private decimal _totalCartItemsPriceValue;

        /// <summary>
        /// Store-side values refreshed by UpdateStore for the current receiving method: the cart's
        /// delivery price, the free-delivery threshold and the maximum weight. A maximum of 0
        /// disables the weight check.
        /// </summary>
        private int _storeDeliveryPriceValue;
        private int _storeFreeDeliveryPriceValue;
        private int _storeMaxWeightValue;

        /// <summary>
        /// Base delivery price and weight surcharge from the last cart fetch. When both are zero
        /// there is nothing to open in the delivery info screen and no overweight surcharge.
        /// </summary>
        private decimal _deliveryPriceSummary;
        private decimal _deliveryOverPriceSummary;

        private bool _isAddressValid;

        private bool _isAdultInCart;
        private bool _IsExpanded;
        private bool _hasReplacements;

        private ReceivingMethod _receiveMode;
        private string _receiveAddress = string.Empty;
        private int _receiveMethodProgress;
        private string _receiveMethodProgressText = string.Empty;
        private string _receiveMethodProgressDescription = string.Empty;
        private bool _receiveMethodProgressTwoParts;

        /// <summary>
        /// Delivery total from the last cart fetch, truncated to whole units and added into
        /// TotalPriceValue.
        /// </summary>
        private int _currentDeliveryPriceValue;

        private bool _isInLoyalty;

        /// <summary>
        /// Non-adult cart items. Adult items go to ItemsReserved, and both lists are rebuilt by
        /// RefreshItems after each cart change.
        /// </summary>
        public ObservableRangeCollection<CartItemViewModel> Items { get; }

        /// <summary>
        /// Adult cart items. UpdateWarningMessage reads this list to decide whether the
        /// age-confirmation notice shows.
        /// </summary>
        public ObservableRangeCollection<CartItemViewModel> ItemsReserved { get; }

        /// <summary>
        /// Items the cart reports as unavailable. A non-empty list shows the unavailable warning
        /// and enables the replacement search.
        /// </summary>
        public ObservableRangeCollection<CartItemUnavailableViewModel> ItemsUnavailable { get; }

        /// <summary>
        /// One bullet row per cart-level discount, rebuilt in Start whenever the cart's discount
        /// collection changes.
        /// </summary>
        public ObservableRangeCollection<DiscountItemViewModel> DiscountItems { get; }

        public bool HasDiscountItems => DiscountItems.Any();

        public RecommendationsViewModel Recommendations { get; }

        public RecommendationsViewModel EmptyRecommendations { get; }

        /// <summary>
        /// Receive-method element created for this screen. Its GlobalState drives State, and while
        /// nothing is selected in it UpdateStore keeps IsAddressValid false.
        /// </summary>
        public ReceiveMethodSelectElementViewModel ReceiveMethodViewModel { get; }

        /// <summary>
        /// Whether the active store's city is in the loyalty region, set by
        /// ShowChangeInLoyaltyRegion. Changing it re-evaluates the delayed cashback notice.
        /// </summary>
        public bool IsInLoyalty
        {
            get => _isInLoyalty;
            private set
            {
                if (_isInLoyalty == value)
                {
                    return;
                }

                _isInLoyalty = value;
                RaisePropertyChanged(nameof(IsDelayedCashbackTextVisible));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// True only when the admin config is loaded and its stamps config allows showing stamps to
        /// this user. A missing stamps config counts as off.
        /// </summary>
        private bool StampsEnabled => _adminContext.AppConfigIsNotNull && (_adminContext.AppConfig.StampsConfig?.ShowStampsToCurrentUser ?? false);

        /// <summary>
        /// With stamps on, the informer has two links, one for stamps and one for the loyalty
        /// program. Placeholders {0} and {1} take the link texts in order, each paired with the
        /// action at the same index.
        /// </summary>
        public LinkedText LoyaltyInformerText => StampsEnabled
            ? PointsAndStampsInformerText
            : PointsInformerText;

        private LinkedText PointsInformerText => new("За данный заказ вам будут начислены баллы согласно правилам {0}", "программы лояльности", ShowLoyaltyRules);

        private LinkedText PointsAndStampsInformerText => new("За данный заказ вам будут начислены баллы и {0} согласно правилам {1}", new[] { "марки", "программы лояльности" }, new Action[] { ShowStampsRules, ShowLoyaltyRules });

        /// <summary>
        /// The second argument is the linked phrase inside the text. Tapping it opens the loyalty
        /// policy info page.
        /// </summary>
        public LinkedText DelayedCashbackText => new(
            "Баллы за этот товар станут активны через 14 дней после покупки в соответствии с правилами программы лояльности",
            "программы лояльности",
            () => { OnLoyaltyPolicyCommand.Trigger(new InfoPageViewModel.Parameter(InfoType.LoyaltyPolicy)); });

        /// <summary>
        /// Shown when at least one ordinary row carries the delayed cashback badge and the city is
        /// outside the loyalty region. Reserved rows are not checked. OnCartChanged and the
        /// IsInLoyalty setter raise it again.
        /// </summary>
        public bool IsDelayedCashbackTextVisible => Items.Any(item => item.IsDelayedCashbackBadgeVisible) &&
                                                    !IsInLoyalty &&
                                                    !string.IsNullOrEmpty(DelayedCashbackText.Text);

        /// <summary>
        /// Identifier of the pickup view, set from the view. OnGoToCheckoutClick uses it as the key
        /// that ties the highlighted view to the action selecting pickup.
        /// </summary>
        private string _selfPickupHightlightViewId = string.Empty;

        public string SelfPickupHightlightViewId
        {
            get => _selfPickupHightlightViewId;
            set
            {
                if (string.Equals(_selfPickupHightlightViewId, value, StringComparison.Ordinal))
                {
                    return;
                }

                _selfPickupHightlightViewId = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Car-pickup counterpart of SelfPickupHightlightViewId, used the same way by the highlight
        /// overlay.
        /// </summary>
        private string _carPickupHightlightViewId = string.Empty;

        public string CarPickupHightlightViewId
        {
            get => _carPickupHightlightViewId;
            set
            {
                if (string.Equals(_carPickupHightlightViewId, value, StringComparison.Ordinal))
                {
                    return;
                }

                _carPickupHightlightViewId = value;
                RaisePropertyChanged();
            }
        }

        string IYandexMetricaScreenViewModel.ScreenNameForBaseEvents => "Cart";

        string IYandexMetricaScreenViewModel.ScreenName => "Cart";

        /// <summary>
        /// Only synchronous wiring happens here: the recommendation blocks, the receive-method
        /// element, the first row lists and the analytics pipeline. Subscriptions that need a
        /// current cart and store are set up in Start.
        /// </summary>
        public CartScreenViewModel(Cart cart,
                                    IEcomContext ecomContext,
                                    IAdminContext adminContext,
                                    DefaultErrorTranslator errorTranslator,
                                    ILogService logService,
                                    IStoreService storeService,
                                    ManualQtyHandler manualQtyHandler,
                                    IRecommendationService recommendationService,
                                    IDataBroker dataBroker,
                                    RecommendationsViewModel recommendations,
                                    RecommendationsViewModel emptyRecommendations,
                                    Func<ProductOffer, CartItemViewModel> itemFactory,
                                    Func<ProductOffer, CartItemUnavailableViewModel> unavailableItemFactory,
                                    RemoteCartService remoteCartService,
                                    Func<ScreenViewModel, ReceiveMethodSelectElementViewModel> receiveMethodVMFactory,
                                    Favorites favorites,
                                    IOrdersService ordersService)

        {
            _cart = cart;
            _ecomContext = ecomContext;
            _adminContext = adminContext;
            _errorTranslator = errorTranslator;
            _logService = logService;
            _storeService = storeService;
            _manualQtyHandler = manualQtyHandler;
            _recommendationService = recommendationService;
            _itemFactory = itemFactory;
            _unavailableItemFactory = unavailableItemFactory;
            _remoteCartService = remoteCartService;
            _favorites = favorites;
            _ordersService = ordersService;
            _dataBroker = dataBroker;
            // Setup ties each recommendations block to this screen and to CloseDisposable, so
            // their subscriptions end when the screen closes.
            Recommendations = recommendations.Setup(CloseDisposable, this);
            EmptyRecommendations = emptyRecommendations.Setup(CloseDisposable, this);
            ReceiveMethodViewModel = receiveMethodVMFactory(this);
            ElementViewModels.Add(ReceiveMethodViewModel);
            // Mirrors the element's global state. Its InProgress shows the progress view here, and
            // any other value sets Default.
            ReceiveMethodViewModel.OnPropertyChanges(x => x.GlobalState).Subscribe(state =>
            {
                State = state == ReceiveMethodSelectElementViewModel.GlobalVisualState.InProgress ? VisualState.InProgress : VisualState.Default;
            }).AddTo(CloseDisposable);
            // Initial label for the receiving-method price row, where RegionDefault reads as
            // delivery. A ReceivingMethod value not listed here throws, while UpdateStore later
            // falls back to the delivery label instead.
            ReceivingMethodPriceText = _ecomContext.ReceivingMethod switch
                            {
                                ReceivingMethod.ExpressDelivery => "Экспресс-доставка",
                                ReceivingMethod.RegionDefault => "Доставка",
                                ReceivingMethod.Delivery => "Доставка",
                                ReceivingMethod.Pickup => "Самовывоз",
                                ReceivingMethod.CarPickup => "Авто",
                                _ => throw new ArgumentOutOfRangeException(nameof(ReceivingMethod))
                            } ?? "";
            // Address-selection taps from the element are re-raised as OpenAddressCheckCommand
            // with the same parameter, routed through PerformDebouncingTask.
            ReceiveMethodViewModel.OpenAddressSelectionCommand
                .PerformDebouncingTask(p =>
                {
                    OpenAddressCheckCommand.Trigger(p);
                    return Task.CompletedTask;
                })
                .Subscribe()
                .AddTo(CloseDisposable);
            // Initial split by IsAdult: non-adult offers go to Items and adult ones to
            // ItemsReserved. Every row is added to CloseDisposable, so it is disposed when the
            // screen closes even if it was never removed from a list.
            Items = new ObservableRangeCollection<CartItemViewModel>(
                _cart.Items
                    .Where(item => !item.IsAdult)
                    .Select(p => itemFactory(p)
                        .AddTo(CloseDisposable)));
            ItemsReserved = new ObservableRangeCollection<CartItemViewModel>(
                _cart.Items
                    .Where(item => item.IsAdult)
                    .Select(p => itemFactory(p)
                        .AddTo(CloseDisposable)));
            // Unavailable offers get their own row type from the second factory.
            ItemsUnavailable =
                new ObservableRangeCollection<CartItemUnavailableViewModel>(
                    _cart.ItemsUnavailable.Select(unavailableItemFactory));
            DiscountItems = new ObservableRangeCollection<DiscountItemViewModel>();

            // StoreMinPriceValue has no backing field; it is computed from the active store and
            // receiving method, so its name is raised by hand.
            RaisePropertyChanged(nameof(StoreMinPriceValue));

            // Resume notifications are debounced first. The event then carries the grand total,
            // the order total, the cart id and a snapshot list of the cart items.
            _sendAnalytics.Debounce(5000)
                .PerformDebouncingTask(_ =>
                {
                    AppAnalytics.Ecom.OnResumedCartScreen(TotalPriceValue, TotalOrderPriceValue,
                        _cart.CartId, _cart.Items.ToList());
                    return Task.CompletedTask;
                })
                .Subscribe()
                .AddTo(CloseDisposable);
        }

        public string EmptyCartTitle => "Корзина";
        public string GoToCatalogButtonText => "Перейти в каталог";
        public string GoToFavoritesButtonText => "В избранное";
        public string RetryLastOrderButtonText => "Повторить прошлый заказ?";

        /// <summary>
        /// The setter also raises IsClearButtonVisible, which is true only in Default.
        /// </summary>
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
                RaisePropertyChanged(nameof(IsClearButtonVisible));
                RaisePropertyChanged();
            }
        }

        public string ErrorTitle
        {
            get => _errorTitle;
            private set
            {
                if (string.Equals(_errorTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                _errorTitle = value;
                RaisePropertyChanged();
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _errorMessage = value;
                RaisePropertyChanged();
            }
        }

        public bool IsWarningVisible
        {
            get => _isWarningVisible;
            private set
            {
                if (_isWarningVisible == value)
                {
                    return;
                }

                _isWarningVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool IsFavoritesAvailable
        {
            get => _isFavoritesAvailable;
            private set
            {
                if (_isFavoritesAvailable == value)
                {
                    return;
                }

                _isFavoritesAvailable = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Derived from LastCompletedOrder, whose setter raises both names.
        /// </summary>
        public bool IsLastCompletedOrderAvailable => LastCompletedOrder != null;

        public OrderListModel? LastCompletedOrder
        {
            get => _isLastCompletedOrderAvailable;
            private set
            {
                if (Equals(_isLastCompletedOrderAvailable, value))
                {
                    return;
                }

                _isLastCompletedOrderAvailable = value;
                RaisePropertyChanged(nameof(IsLastCompletedOrderAvailable));
                RaisePropertyChanged();
            }
        }

        public bool IsFreeDeliveryOverweight
        {
            get => _isFreeDeliveryOverweight;
            private set
            {
                if (_isFreeDeliveryOverweight == value)
                {
                    return;
                }

                _isFreeDeliveryOverweight = value;
                RaisePropertyChanged();
            }
        }

        public bool IsOverweightWarningVisible
        {
            get => _isOverweightWarningVisible;
            private set
            {
                if (_isOverweightWarningVisible == value)
                {
                    return;
                }

                _isOverweightWarningVisible = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A maximum of 0 means no limit. Example: with a maximum of 30, a weight of 30.00 is valid
        /// and 30.01 is not.
        /// </summary>
        public bool IsWeightValid => TotalItemsWeightValue <= StoreMaxWeightValue ||
                                     StoreMaxWeightValue == 0;

        /// <summary>
        /// Strictly greater: a total exactly equal to the minimum does not pass.
        /// </summary>
        public bool PriceMoreThanMinStorePrice => TotalItemsPriceValue > StoreMinPriceValue;

        /// <summary>
        /// Only for plain Delivery: the discounted total is below the delivery minimum, but pickup
        /// or car pickup can take the order. Example: delivery minimum 1500, pickup minimum 500,
        /// total 800 and store pickup on gives true. OrderEnabled then passes, and checkout shows
        /// the pickup highlight instead.
        /// </summary>
        public bool PickupHighlightAvailable =>
            _ecomContext.ReceivingMethod == ReceivingMethod.Delivery &&
            TotalItemsPriceValue < _ecomContext.ActiveStore.MinCosts.GetMinCost(_ecomContext.ReceivingMethod, _cart.HasAdultProducts)
            && (PickupAvailable
                || CarPickupAvailable);

        /// <summary>
        /// The store must offer store pickup and the total must reach the pickup minimum. That
        /// minimum depends on whether the cart holds adult products.
        /// </summary>
        public bool PickupAvailable =>
            _ecomContext.ActiveStore.HasStorePickUp && TotalItemsPriceValue >= _ecomContext.ActiveStore.MinCosts.GetMinCost(ReceivingMethod.Pickup, _cart.HasAdultProducts);

        /// <summary>
        /// Same rule as PickupAvailable, checked against the car-pickup flag and minimum.
        /// </summary>
        public bool CarPickupAvailable =>
            _ecomContext.ActiveStore.HasCarPickup && TotalItemsPriceValue >= _ecomContext.ActiveStore.MinCosts.GetMinCost(ReceivingMethod.CarPickup, _cart.HasAdultProducts);

        /// <summary>
        /// Strictly above the free-delivery threshold chosen by UpdateStore for the current mode.
        /// </summary>
        public bool IsFreeDelivery => TotalItemsPriceValue > StoreFreeDeliveryPriceValue;

        public string OverweightWarningMessage => "Вес вашего заказа превышает максимальный.";

        /// <summary>
        /// Example: a maximum of 30 and a weight of 32.456 give 30, 32.46 and 2.46 kg to remove.
        /// </summary>
        public string OverweightWarningDescription =>
            $"Максимальный вес заказа - {StoreMaxWeightValue:N0} кг\n" +
            $"Вес вашего заказа - {TotalItemsWeightValue:N2} кг\n" +
            $"\n" +
            $"Уберите {TotalItemsWeightValue - StoreMaxWeightValue:N2} кг, чтобы оформить заказ";

        /// <summary>
        /// Pluralised count of unavailable items, built by GetItemsUnavailableWarningMessage.
        /// </summary>
        public string NotAvailableWarningMessage =>
            GetItemsUnavailableWarningMessage(_cart.ItemsUnavailable.Count);

        public string NotAvailableWarningDescription => "Перейти к отсутствующим товарам";

        public string WarningMessage
        {
            get => _warningMessage;
            private set
            {
                if (string.Equals(_warningMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _warningMessage = value;
                RaisePropertyChanged();
            }
        }

        public string WarningDescription
        {
            get => _warningDescription;
            private set
            {
                if (string.Equals(_warningDescription, value, StringComparison.Ordinal))
                {
                    return;
                }

                _warningDescription = value;
                RaisePropertyChanged();
            }
        }

        public string EmptyTitle => "В вашей корзине пусто";

        /// <summary>
        /// Empty when ordering is allowed. Otherwise the overweight notice takes precedence over
        /// the minimum-order notice, which quotes StoreMinPriceValue.
        /// </summary>
        public string OrderButtonTitle => !OrderEnabled
            ? (!IsWeightValid
                ? "Заказ невозможен"
                : $"Заказ от {StoreMinPriceValue} ₽")
            : string.Empty;

        public string GoToCheckoutTitle => "Оформить заказ";

        /// <summary>
        /// The noun is declined by TotalItemsQty, then joined with ItemCount and the weight to two
        /// decimals, for example 3 items and 4.50 kg.
        /// </summary>
        public string CountAndWeightTitle
        {
            get
            {
                var itemsWord = GrammarHelper.DeclineNoun(_cart.TotalItemsQty, "товар", "товара", "товаров");
                return $"{ItemCount} {itemsWord} • {TotalItemsWeightValue:N2} кг";
            }
        }

        /// <summary>
        /// Three gates: weight within the limit, total above the minimum or eligible for the pickup
        /// highlight, and an address valid for the chosen method.
        /// </summary>
        public bool OrderEnabled => IsWeightValid &&
                                    (PriceMoreThanMinStorePrice || PickupHighlightAvailable) &&
                                    IsAddressValid;

        public string MinFreeOrderSumText => "Платная доставка";

        /// <summary>
        /// Rounded up to whole units. Example: a minimum of 1000 and a total of 850.40 leave
        /// 149.60, shown as 150.
        /// </summary>
        public string MinOrderSumText => $"Осталось добавить товаров на {Math.Ceiling(StoreMinPriceValue - TotalItemsPriceValue):F0} ₽";

        public string DeliveryHint => "Необходимо указать корректный адрес на главной странице";

        public string? ItemCount
        {
            get => _itemCount;
            private set
            {
                if (string.Equals(_itemCount, value, StringComparison.Ordinal))
                {
                    return;
                }

                _itemCount = value;
                RaisePropertyChanged(nameof(CountAndWeightTitle));
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Same rounding against the free-delivery threshold. Example: 2000 minus 1800.10 is
        /// 199.90, shown as 200.
        /// </summary>
        public string FreeDeliveryText => $"Добавьте товаров на {Math.Ceiling(StoreFreeDeliveryPriceValue - TotalItemsPriceValue):F0}₽ для доставки за 0₽";

        /// <summary>
        /// Set by UpdateStore from the store's support for the chosen method. It is forced false
        /// while no receive method is selected in the element, and it feeds OrderEnabled and
        /// OrderButtonTitle.
        /// </summary>
        public bool IsAddressValid
        {
            get => _isAddressValid;
            private set
            {
                if (_isAddressValid == value)
                {
                    return;
                }

                _isAddressValid = value;
                RaisePropertyChanged(nameof(OrderEnabled));
                RaisePropertyChanged(nameof(OrderButtonTitle));
                RaisePropertyChanged();
            }
        }

        public string ItemsUnavailableHeader => "Нет в наличии";

        public string FindReplacementText => "Найти замену";

        public bool HasUnavailableItems => ItemsUnavailable.Count > 0;

        public string DeleteItemText => "Удалить";

        public string TotalHeaderText => "Итого";

        public bool IsClearButtonVisible => State == VisualState.Default;

        public string ClearButtonText => "Очистить";

        public string ClearDialogTitle => "Очистить корзину";

        public string ClearDialogText => "Вы действительно хотите удалить товары?";

        public string DeleteItemDialogTitle => "Удалить товар";

        public string DeleteItemDialogText => "Вы точно хотите удалить товар?";

        public string ClearDialogPositiveText => "Да";

        public string ClearDialogNegativeText => "Нет";

        /// <summary>
        /// Set by UpdateWarningMessage from the reserved rows and cleared by RefreshAdultInformers
        /// once no adult items remain.
        /// </summary>
        public bool IsAdultInCart
        {
            get => _isAdultInCart;
            private set
            {
                if (_isAdultInCart == value)
                {
                    return;
                }

                _isAdultInCart = value;
                RaisePropertyChanged();
            }
        }

        public string AdultInCartText => "В составе заказа присутствуют позиции, требующие подтверждения совершеннолетнего возраста. Для получения необходим документ, удостоверяющий личность.";

        /// <summary>
        /// The breakdown is hidden when there is neither an ordinary/reserved split nor a discount.
        /// </summary>
        public bool ExpandableHidden => !CanExpand && !HasDiscount;

        /// <summary>
        /// Expanding only makes sense when both Items and ItemsReserved have rows.
        /// </summary>
        public bool CanExpand => Items.Any() && ItemsReserved.Any();

        public bool IsExpanded
        {
            get => _IsExpanded;
            set
            {
                if (_IsExpanded == value)
                {
                    return;
                }

                _IsExpanded = value;
                RaisePropertyChanged();
            }
        }

        public bool HasReplacements
        {
            get => _hasReplacements;
            private set
            {
                if (_hasReplacements == value)
                {
                    return;
                }

                _hasReplacements = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Mode the screen was last refreshed for, set by UpdateStore. It can lag behind the
        /// context's ReceivingMethod until that update finishes.
        /// </summary>
        public ReceivingMethod ReceiveMode
        {
            get => _receiveMode;
            private set
            {
                if (_receiveMode == value)
                {
                    return;
                }

                _receiveMode = value;
                RaisePropertyChanged(nameof(ReceiveMethodLabel));
                RaisePropertyChanged();
            }
        }

        public string ReceiveMethodLabel => ReceiveMethodConverter.FromReceiveModeToString(ReceiveMode);

        public string ReceiveAddress
        {
            get => _receiveAddress;
            private set
            {
                if (string.Equals(_receiveAddress, value, StringComparison.Ordinal))
                {
                    return;
                }

                _receiveAddress = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Only in delivery modes, and only while the last cart fetch reported a non-zero weight
        /// surcharge.
        /// </summary>
        public bool IsDeliveryInfoVisible => _ecomContext.ReceivingMethod.IsDelivery() && DeliveryOverPriceSummary != 0.0M;

        /// <summary>
        /// Percentage from 0 to 100 filled by UpdateReceiveMethodProgress.
        /// </summary>
        public int ReceiveMethodProgress
        {
            get => _receiveMethodProgress;
            private set
            {
                if (_receiveMethodProgress == value)
                {
                    return;
                }

                _receiveMethodProgress = value;
                RaisePropertyChanged();
            }
        }

        public string ReceiveMethodProgressText
        {
            get => _receiveMethodProgressText;
            private set
            {
                if (string.Equals(_receiveMethodProgressText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _receiveMethodProgressText = value;
                RaisePropertyChanged();
            }
        }

        public string ReceiveMethodProgressDescription
        {
            get => _receiveMethodProgressDescription;
            private set
            {
                if (string.Equals(_receiveMethodProgressDescription, value, StringComparison.Ordinal))
                {
                    return;
                }

                _receiveMethodProgressDescription = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// True while a delivery bar is still short of the free-delivery threshold, so it draws as
        /// two segments.
        /// </summary>
        public bool ReceiveMethodProgressTwoParts
        {
            get => _receiveMethodProgressTwoParts;
            private set
            {
                if (_receiveMethodProgressTwoParts == value)
                {
                    return;
                }

                _receiveMethodProgressTwoParts = value;
                RaisePropertyChanged();
            }
        }

        public string TotalItemsPriceText
        {
            get => _totalItemsPriceText;
            private set
            {
                if (string.Equals(_totalItemsPriceText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _totalItemsPriceText = value;
                RaisePropertyChanged();
            }
        }

        public string TotalItemsWeightText
        {
            get => _totalItemsWeightText;
            private set
            {
                if (string.Equals(_totalItemsWeightText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _totalItemsWeightText = value;
                RaisePropertyChanged();
            }
        }

        public string TotalItemsCountText
        {
            get => _totalItemsCountText;
            private set
            {
                if (string.Equals(_totalItemsCountText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _totalItemsCountText = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Currency formats use the current culture's symbol and separators.
        /// </summary>
        public string TotalItemsPrice => $"{TotalItemsPriceValueIgnoreDiscount:C2}";

        public string TotalItemsWeight => $"{TotalItemsWeightValue:F1} кг";

        public string ReceivingMethodPriceText
        {
            get => _receivingMethodPriceText;
            private set
            {
                if (string.Equals(_receivingMethodPriceText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _receivingMethodPriceText = value;
                RaisePropertyChanged();
            }
        }

        public bool HasDiscount => TotalDiscountValue > 0;

        public string TotalDiscount => $"-{TotalDiscountValue:C2}";

        public string DeliveryPrice
        {
            get => _deliveryPrice;
            private set
            {
                if (string.Equals(_deliveryPrice, value, StringComparison.Ordinal))
                {
                    return;
                }

                _deliveryPrice = value;
                RaisePropertyChanged();
            }
        }

        public string TotalOrderPriceText
        {
            get => _totalOrderPriceText;
            private set
            {
                if (string.Equals(_totalOrderPriceText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _totalOrderPriceText = value;
                RaisePropertyChanged();
            }
        }

        public string TotalOrderPrice => $"{TotalOrderPriceValue:C2}";

        public string TotalPriceText
        {
            get => _totalPriceText;
            private set
            {
                if (string.Equals(_totalPriceText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _totalPriceText = value;
                RaisePropertyChanged();
            }
        }

        public string TotalPrice => $"{TotalPriceValue:C2}";

        public string TotalInCartOrderPrice => $"{TotalCartItemsPriceValue:C2}";

        public string TotalReservedOrderPrice => $"{TotalReservedItemsPriceValue:C2}";

        public string ProgressCartTitle => "Проверяем наличие товаров...";

        /// <summary>
        /// Raises every property computed from the discounted total: order gating, pickup
        /// eligibility, free delivery and both sum hints. A new dependent needs its name added
        /// here.
        /// </summary>
        private decimal TotalItemsPriceValue
        {
            get => _totalItemsPriceValue;
            set
            {
                if (decimal.Equals(_totalItemsPriceValue, value))
                {
                    return;
                }

                _totalItemsPriceValue = value;
                RaisePropertyChanged(nameof(PriceMoreThanMinStorePrice));
                RaisePropertyChanged(nameof(OrderEnabled));
                RaisePropertyChanged(nameof(OrderButtonTitle));
                RaisePropertyChanged(nameof(PickupHighlightAvailable));
                RaisePropertyChanged(nameof(PickupAvailable));
                RaisePropertyChanged(nameof(CarPickupAvailable));
                RaisePropertyChanged(nameof(IsFreeDelivery));
                RaisePropertyChanged(nameof(MinOrderSumText));
                RaisePropertyChanged(nameof(FreeDeliveryText));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Feeds the order and grand totals, so their numeric and text forms are raised together
        /// with the item total text.
        /// </summary>
        private decimal TotalItemsPriceValueIgnoreDiscount
        {
            get => _totalItemsPriceValueIgnoreDiscount;
            set
            {
                if (decimal.Equals(_totalItemsPriceValueIgnoreDiscount, value))
                {
                    return;
                }

                _totalItemsPriceValueIgnoreDiscount = value;
                RaisePropertyChanged(nameof(TotalItemsPrice));
                RaisePropertyChanged(nameof(TotalOrderPriceValue));
                RaisePropertyChanged(nameof(TotalOrderPrice));
                RaisePropertyChanged(nameof(TotalPriceValue));
                RaisePropertyChanged(nameof(TotalPrice));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Drives HasDiscount, the breakdown visibility and both totals, since each total subtracts
        /// this value.
        /// </summary>
        private decimal TotalDiscountValue
        {
            get => _totalDiscountValue;
            set
            {
                if (decimal.Equals(_totalDiscountValue, value))
                {
                    return;
                }

                _totalDiscountValue = value;
                RaisePropertyChanged(nameof(HasDiscount));
                RaisePropertyChanged(nameof(ExpandableHidden));
                RaisePropertyChanged(nameof(TotalDiscount));
                RaisePropertyChanged(nameof(TotalOrderPriceValue));
                RaisePropertyChanged(nameof(TotalOrderPrice));
                RaisePropertyChanged(nameof(TotalPriceValue));
                RaisePropertyChanged(nameof(TotalPrice));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Feeds the weight check, the order button and the overweight description, so all of these
        /// are re-evaluated when the weight changes.
        /// </summary>
        private decimal TotalItemsWeightValue
        {
            get => _totalItemsWeightValue;
            set
            {
                if (decimal.Equals(_totalItemsWeightValue, value))
                {
                    return;
                }

                _totalItemsWeightValue = value;
                RaisePropertyChanged(nameof(IsWeightValid));
                RaisePropertyChanged(nameof(OrderButtonTitle));
                RaisePropertyChanged(nameof(OrderEnabled));
                RaisePropertyChanged(nameof(OverweightWarningDescription));
                RaisePropertyChanged(nameof(CountAndWeightTitle));
                RaisePropertyChanged(nameof(TotalItemsWeight));
                RaisePropertyChanged();
            }
        }

        private decimal TotalReservedItemsPriceValue
        {
            get => _totalReservedItemsPriceValue;
            set
            {
                if (decimal.Equals(_totalReservedItemsPriceValue, value))
                {
                    return;
                }

                _totalReservedItemsPriceValue = value;
                RaisePropertyChanged(nameof(TotalReservedOrderPrice));
                RaisePropertyChanged();
            }
        }

        private decimal TotalCartItemsPriceValue
        {
            get => _totalCartItemsPriceValue;
            set
            {
                if (decimal.Equals(_totalCartItemsPriceValue, value))
                {
                    return;
                }

                _totalCartItemsPriceValue = value;
                RaisePropertyChanged(nameof(TotalInCartOrderPrice));
                RaisePropertyChanged();
            }
        }

        private int StoreDeliveryPriceValue
        {
            get => _storeDeliveryPriceValue;
            set
            {
                if (_storeDeliveryPriceValue == value)
                {
                    return;
                }

                _storeDeliveryPriceValue = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Computed on each read from the store's minimum costs for the current mode and adult
        /// content, so callers raise its name after store or cart changes.
        /// </summary>
        private int StoreMinPriceValue => _ecomContext.ActiveStore.MinCosts.GetMinCost(_ecomContext.ReceivingMethod, _cart.HasAdultProducts);

        private int StoreFreeDeliveryPriceValue
        {
            get => _storeFreeDeliveryPriceValue;
            set
            {
                if (_storeFreeDeliveryPriceValue == value)
                {
                    return;
                }

                _storeFreeDeliveryPriceValue = value;
                RaisePropertyChanged(nameof(IsFreeDelivery));
                RaisePropertyChanged(nameof(FreeDeliveryText));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Set per mode by UpdateStore from the store's pickup, car-pickup, delivery or express
        /// weight limit.
        /// </summary>
        private int StoreMaxWeightValue
        {
            get => _storeMaxWeightValue;
            set
            {
                if (_storeMaxWeightValue == value)
                {
                    return;
                }

                _storeMaxWeightValue = value;
                RaisePropertyChanged(nameof(IsWeightValid));
                RaisePropertyChanged(nameof(OrderButtonTitle));
                RaisePropertyChanged(nameof(OrderEnabled));
                RaisePropertyChanged(nameof(OverweightWarningDescription));
                RaisePropertyChanged();
            }
        }

        private decimal DeliveryPriceSummary
        {
            get => _deliveryPriceSummary;
            set
            {
                if (decimal.Equals(_deliveryPriceSummary, value))
                {
                    return;
                }

                _deliveryPriceSummary = value;
                RaisePropertyChanged();
            }
        }

        private decimal DeliveryOverPriceSummary
        {
            get => _deliveryOverPriceSummary;
            set
            {
                if (decimal.Equals(_deliveryOverPriceSummary, value))
                {
                    return;
                }

                _deliveryOverPriceSummary = value;
                RaisePropertyChanged(nameof(IsDeliveryInfoVisible));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Example: old-price items 2400 and discount 400 give an order total of 2000. With a
        /// delivery of 199 the grand total is 2199.
        /// </summary>
        private decimal TotalOrderPriceValue => TotalItemsPriceValueIgnoreDiscount - TotalDiscountValue;

        private decimal TotalPriceValue => TotalItemsPriceValueIgnoreDiscount - TotalDiscountValue + CurrentDeliveryPriceValue;

        private int CurrentDeliveryPriceValue
        {
            get => _currentDeliveryPriceValue;
            set
            {
                if (_currentDeliveryPriceValue == value)
                {
                    return;
                }

                _currentDeliveryPriceValue = value;
                RaisePropertyChanged(nameof(TotalPriceValue));
                RaisePropertyChanged(nameof(TotalPrice));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Order matters. The base start runs first, then the quantity commands, the store-update
        /// pipeline and the cart subscriptions, whose StartWith values fire at once.
        /// Recommendations are set up last and awaited.
        /// </summary>
        public override async Task Start()
        {
            State = VisualState.InProgress;

            await base.Start();

            // Plus and minus taps go through PerformDebouncingTask to the async quantity handlers.
            OnItemIncreaseCommand.PerformDebouncingTask(OnItemIncrease).Subscribe().AddTo(CloseDisposable);
            OnItemDecreaseCommand.PerformDebouncingTask(OnItemDecrease).Subscribe().AddTo(CloseDisposable);

            // Every trigger runs UpdateStore, and the trigger's flag becomes forceRefresh.
            _updateStoreSubject.PerformSamplingTask(UpdateStore).Subscribe().AddTo(CloseDisposable);
            // Rows removed from Items are disposed when the removal is observed, rather than only
            // when the screen closes.
            Items.CollectionChangedAsObservable()
                .Where(x => x.Action == NotifyCollectionChangedAction.Remove && x.OldItems.IsNotNullOrEmpty())
                .Select(x => x.OldItems)
                .Subscribe(items =>
                {
                    if (items is null)
                    {
                        return;
                    }

                    foreach (var item in items)
                    {
                        if (item is IDisposable d)
                        {
                            d.Dispose();
                        }
                    }
                }).AddTo(CloseDisposable);

            // Same disposal for rows removed from ItemsReserved.
            ItemsReserved.CollectionChangedAsObservable()
                .Where(x => x.Action == NotifyCollectionChangedAction.Remove && x.OldItems.IsNotNullOrEmpty())
                .Select(x => x.OldItems)
                .Subscribe(items =>
                {
                    if (items is null)
                    {
                        return;
                    }

                    foreach (var item in items)
                    {
                        if (item is IDisposable d)
                        {
                            d.Dispose();
                        }
                    }
                }).AddTo(CloseDisposable);

            // StartWith makes OnCartChanged run once for the current items. ObserveOn moves every
            // later change to the main thread, because OnCartChanged sets bound properties.
            _cart.CartChanged
                .StartWith(_cart.Items)
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(_ =>
                {
                    OnCartChanged();
                })
                .AddTo(CloseDisposable);

            // Each cart discount becomes a bullet row with its value negated and formatted as
            // currency.
            _cart.Discounts
                .CollectionChangedAsObservable()
                .StartWith()
                .Subscribe(_ => DiscountItems.ReplaceRange(_cart.Discounts.Select(d => new DiscountItemViewModel("• Акция", $"-{d.Value:C2}"))))
                .AddTo(CloseDisposable);

            _retry.PerformTask(OnRetry).Subscribe().AddTo(CloseDisposable);
            // A count change on one offer updates only that row's quantity, with no full list
            // rebuild.
            Observable.FromEvent<ProductOffer>(h => _cart.ItemCountChanged += h, h => _cart.ItemCountChanged -= h)
                .Subscribe(OnItemCountChanged)
                .AddTo(CloseDisposable);

            // DisposableDelegate attaches the handler now and detaches it when CloseDisposable is
            // disposed. After an address is set, a forced store update is requested.
            _ecomContext.AfterAddressSet += new DisposableDelegate<Func<Task>>(() =>
            {
                _updateStoreSubject.Trigger(true);
                return Task.CompletedTask;
            }, d => _ecomContext.AfterAddressSet -= d).AddTo(CloseDisposable);

            // StartWith makes this subscription and the active-store one below each request a
            // forced update as soon as Start runs.
            _ecomContext
                .OnPropertyChanges(x => x.ReceivingMethod)
                .StartWith(_ecomContext.ReceivingMethod)
                .Subscribe(_ =>
                    {
                        _updateStoreSubject.Trigger(true);
                    })
                .AddTo(CloseDisposable);

            _ecomContext.OnPropertyChanges(x => x.ActiveStore)
                .StartWith(_ecomContext.ActiveStore)
                .Subscribe(_ =>
                    {
                        _updateStoreSubject.Trigger(true);
                    })
                .AddTo(CloseDisposable);

            // Null or blank address lines are dropped. Others replace ReceiveAddress only while a
            // delivery mode is selected.
            _ecomContext
                .OnPropertyChanges(x => x.DeliveryAddress)
                .StartWith(_ecomContext.DeliveryAddress)
                .Where(x => !string.IsNullOrWhiteSpace(x?.AddressLine))
                .Subscribe(x =>
                {
                    if (_ecomContext.ReceivingMethod.IsDelivery())
                    {
                        ReceiveAddress = x.AddressLine;
                    }
                })
                .AddTo(CloseDisposable);

            // After every adult item is deleted, the warnings and the expand state are refreshed
            // on the main thread.
            _cart.OnAllAdultDelete.ObserveOn(MainThread.Scheduler).Subscribe(_ =>
            {
                UpdateWarningMessage();
                RefreshCanExpandState();
            }).AddTo(CloseDisposable);

            // The label reads as reserve when the cart holds only adult items.
            TotalItemsPriceText = Items.Any() ? $"Товары ({_cart.TotalItemsQty})" : $"Резерв ({_cart.TotalItemsQty})";

            await SetupRecommendations();
        }

        /// <summary>
        /// Opens the delivery breakdown with the base price, the surcharge, the store's standard
        /// weight for the current mode and the mode. Nothing happens when both amounts are zero.
        /// </summary>
        public void OnDeliveryInfoClicked()
        {
            if (DeliveryPriceSummary == decimal.Zero && DeliveryOverPriceSummary == decimal.Zero)
            {
                return;
            }

            OpenDeliveryInfoCommand.Trigger(new DeliveryWeightViewModel.Parameter(DeliveryPriceSummary, DeliveryOverPriceSummary, _ecomContext.ActiveStore.GetStandardWeightForDeliveryType(ReceiveMode), ReceiveMode));
        }

        public readonly UICommand<ProductsReplacementViewModel.Parameter> NavigateReplacementCommand = new();

        public readonly UICommand<InfoPageViewModel.Parameter> OnLoyaltyPolicyCommand = new();

        public readonly UICommand<InfoPageViewModel.Parameter> OnStampsPolicyCommand = new();
        public UICommand<DeliveryWeightViewModel.Parameter> OpenDeliveryInfoCommand { get; } = new();

        public UICommand<AddressViewModel.Parameter> OpenAddressCheckCommand { get; } = new();

        public UICommand GoToFavoritesCommand { get; } = new();

        public UICommand<OrderDetailsViewModel.Parameter> GoToOrderCommand { get; } = new();

        /// <summary>
        /// The parameter is pushed into the data broker, and only the returned token travels with
        /// the command.
        /// </summary>
        public UICommand<BrokerToken> OpenStampsNoConnectCommand { get; } = new();

        public UICommand<BrokerToken> OpenStampsProductsCommand { get; } = new();

        public UICommand<CheckoutViewModel.Parameter> GoToCheckoutCommand = new();

        public UICommand<CartItemViewModel> OpenDeleteItemDialogCommand { get; } = new();

        public UICommand<CartItemViewModel> OnItemIncreaseCommand { get; } = new();

        public UICommand<CartItemViewModel> OnItemDecreaseCommand { get; } = new();

        public UICommand<CartItemViewModel> ShowQtyDialogCommand = new();
        public readonly UICommand OpenClearCartDialogCommand = new();

        /// <summary>
        /// Carries the broker token of the highlight overlay parameter built in
        /// OnGoToCheckoutClick.
        /// </summary>
        public UICommand<BrokerToken> HighlightReceiveMethodsCommand { get; } = new();

        /// <summary>
        /// Shows the tab bar again when leaving, since checkout preparation may have hidden it.
        /// </summary>
        public override async Task OnPaused()
        {
            await base.OnPaused();
            TabBarVisible = true;
        }

        /// <summary>
        /// Runs on every resume. It logs the visit, attaches a remote-cart listener, syncs the
        /// receiving method without waiting, generates a new cart id, queues the resume analytics
        /// and requests a non-forced store update.
        /// </summary>
        public override async Task OnResumed()
        {
            _logService.LogInfo(nameof(CartScreenViewModel), "Открыта корзина", LogType.UserAction, SystemType.MobileApp);
            await base.OnResumed();

            // Kept in PauseDisposable, so the listener is attached on each resume and detached on
            // pause. Remote changes start a silent refresh.
            _cart.RemoteCartChanged += new DisposableDelegate<EventHandler>((o, e) =>
            {
                UpdateCartStateSilent().SafeFireAndForget();
            }, (eh) => _cart.RemoteCartChanged -= eh).AddTo(PauseDisposable);

            _ecomContext.SyncReceiveMethodQueued(false).SafeFireAndForget();
            _cart.GenerateNewCartId();
            _sendAnalytics.OnNext(Unit.Default);
            _updateStoreSubject.Trigger(false);
        }

        public void OnItemClick(CartItemViewModel item) =>
            NavigateToProductDetailsCommand.Trigger(new ProductDetailsViewModel.Parameter(item.Code));

        public void OnUnavailableItemClick(CartItemUnavailableViewModel item) =>
            NavigateToProductDetailsCommand.Trigger(
                new ProductDetailsViewModel.Parameter(item.Code));

        public void OnGoToCatalogClick()
        {
            AppAnalytics.Ecom.OnEmptyCartScreenToCatalogueClick();
            _logService.LogInfo(nameof(CartScreenViewModel), "Переход в каталог из корзины", LogType.UserAction, SystemType.MobileApp);
            GoToCatalogCommand.Trigger();
        }

        /// <summary>
        /// Acts only when a completed order was found, opening it by id.
        /// </summary>
        public void OnGoToOrderClick()
        {
            if (LastCompletedOrder is not null)
            {
                AppAnalytics.Ecom.OnEmptyCartScreenRepeatLastOrderClick();
                GoToOrderCommand.Trigger(new OrderDetailsViewModel.Parameter(LastCompletedOrder.Id));
            }
        }

        /// <summary>
        /// Acts only when the favorites lookup returned at least one item.
        /// </summary>
        public void OnGoToFavoritesClick()
        {
            if (IsFavoritesAvailable)
            {
                AppAnalytics.Ecom.OnEmptyCartScreenToFavoritesClick();
                GoToFavoritesCommand.Trigger();
            }
        }

        /// <summary>
        /// async void because it is a UI handler; an exception thrown after an await goes to the
        /// synchronization context instead of a caller. It can stop early three times: the pickup
        /// highlight, a missing delivery address, or a cancelled stamps prompt.
        /// </summary>
        public async void OnGoToCheckoutClick()
        {
            _logService.LogInfo(nameof(CartScreenViewModel), "Нажата кнопка перехода на checkout", LogType.UserAction, SystemType.MobileApp);
            AppAnalytics.Firebase.ButtonClick("cart_tap_on_order_registration");
            // When delivery cannot reach its minimum but pickup can, an overlay replaces checkout.
            // Each pickup view id maps to an action that selects that method. The element first
            // shows its last method, and the overlay quotes the amount still missing for delivery.
            if (PickupHighlightAvailable)
            {
                var dict = new Dictionary<string, Action>();
                ReceiveMethodViewModel.ReceiveMethods
                    .Where(rm => rm.ReceiveMethod == ReceivingMethod.Pickup || rm.ReceiveMethod == ReceivingMethod.CarPickup)
                    .ForEach(rmViewModel =>
                    {
                        if (rmViewModel.ReceiveMethod == ReceivingMethod.Pickup)
                        {
                            dict[SelfPickupHightlightViewId] = () =>
                            {
                                ReceiveMethodViewModel.SelectReceiveMethodCommand.Trigger(rmViewModel);
                            };
                        }
                        else if (rmViewModel.ReceiveMethod == ReceivingMethod.CarPickup)
                        {
                            dict[CarPickupHightlightViewId] = () =>
                            {
                                ReceiveMethodViewModel.SelectReceiveMethodCommand.Trigger(rmViewModel);
                            };
                        }
                    });
                ReceiveMethodViewModel.ShowLastReceiveMethodCommand.Trigger();
                HighlightReceiveMethodsCommand.Trigger(_dataBroker.Push(new HighlightScreenViewModel.Parameter(dict, "Ваш заказ можно забрать в\u00A0магазине самовывозом или\u00A0на авто", $"Если нужна доставка, добавьте товары еще на {Math.Ceiling(StoreMinPriceValue - TotalItemsPriceValue):F0} ₽")));
                return;
            }

            // Plain delivery without an address sends the user to address entry instead, opened as
            // RegionDefault from the cart.
            if (ReceiveMode == ReceivingMethod.Delivery && _ecomContext.DeliveryAddress is null)
            {
                OpenAddressCheckCommand.Trigger(new AddressViewModel.Parameter(ReceivingMethod.RegionDefault, AddressViewModel.NavigatedFrom.Cart));
                return;
            }

            // The delivery breakdown goes on to checkout only if the last fetch reported a base
            // price or surcharge.
            DeliveryWeightViewModel.Parameter? deliveryWeightViewModelParameter = null;
            if (DeliveryPriceSummary != 0 || DeliveryOverPriceSummary != 0)
            {
                deliveryWeightViewModelParameter = new DeliveryWeightViewModel.Parameter(DeliveryPriceSummary, DeliveryOverPriceSummary, _ecomContext.ActiveStore.GetStandardWeightForDeliveryType(_ecomContext.ReceivingMethod), ReceiveMode);
            }

            // Forced fetch for checkout. It hides the tab bar and, on success, leaves State at
            // InProgress, which the check below accepts.
            var currentCart = await UpdateCartState(false, true);
            if (currentCart.IsSuccess)
            {
                if (State is VisualState.Default or VisualState.InProgress)
                {
                    // NotSelected means the user left a stamps screen without choosing. The tab
                    // bar hidden for checkout comes back and navigation stops.
                    var agreeState = await AskUserAboutStampsAsync(currentCart.Value.HasStampDisccount);
                    if (agreeState == AgreeState.NotSelected)
                    {
                        TabBarVisible = true;
                        return;
                    }

                    // The adult flag is read from ordinary rows, and stamps are applied only when
                    // the answer is Yes.
                    var parameter = new CheckoutViewModel.Parameter(
                        Items.Any(item => item.IsAdult),
                        agreeState == AgreeState.Yes,
                        deliveryWeightViewModelParameter);
                    GoToCheckoutCommand.Trigger(parameter);
                }
            }
        }

        /// <summary>
        /// Returns No at once if the cart has no stamp discount, or if the stamp discount call
        /// succeeds with no model or no products. Otherwise it pushes a parameter into the data
        /// broker, opens the matching screen, resets State to Default and awaits the answer on that
        /// parameter. If the call fails, the no-connection screen's true answer maps to Yes and
        /// false to NotSelected.
        /// </summary>
        private async Task<AgreeState> AskUserAboutStampsAsync(bool cartHasStampDiscount)
        {
            if (!cartHasStampDiscount)
            {
                return AgreeState.No;
            }

            var stampDiscountModel = await _remoteCartService.StampDiscount();

            if (stampDiscountModel.IsSuccess)
            {
                if (stampDiscountModel.Value == null ||
                    stampDiscountModel.Value.Products.Count == 0)
                {
                    return AgreeState.No; // нет штампованных товаров, пропускаем выбор марок
                }

                var discount = stampDiscountModel.Value;
                var productsParameter = new StampsWithdrawProductsViewModel.Parameter(discount.Products, discount.Stamps, discount.CountDescription);

                OpenStampsProductsCommand.Trigger(_dataBroker.Push(productsParameter));
                State = VisualState.Default;
                return await productsParameter.WaitForResultAsync();
            }
            else
            {
                var noConnectParameter = new StampsComarchNoConnectViewModel.Parameter();
                OpenStampsNoConnectCommand.Trigger(_dataBroker.Push(noConnectParameter));
                State = VisualState.Default;
                return await noConnectParameter.WaitForResultAsync() ? AgreeState.Yes : AgreeState.NotSelected;
            }
        }

        public void OnClearCartClick()
        {
            AppAnalytics.Firebase.ButtonClick("cart_tap_on_clear");
            OpenClearCartDialogCommand.Trigger();
        }

        /// <summary>
        /// Fire-and-forget. ClearCart itself switches to Error on failure.
        /// </summary>
        public void OnClearCartApproved()
        {
            ClearCart().SafeFireAndForget();
        }

        /// <summary>
        /// Ignored when the breakdown cannot expand, so IsExpanded stays false there.
        /// </summary>
        public void OnSwitchIsExpanded()
        {
            if (!CanExpand)
            {
                return;
            }

            IsExpanded = !IsExpanded;
        }

        /// <summary>
        /// Removes the first cart entry matching the row's offer, then clears the adult notice if
        /// no adult items remain.
        /// </summary>
        public async Task OnDeleteItem(CartItemViewModel item)
        {
            var cartItem = _cart.GetFirst(item.ProductOffer);
            await _cart.RemoveItem(cartItem);
            RefreshAdultInformers();
        }

        /// <summary>
        /// After removing an unavailable entry, the expand state and the unavailable warning are
        /// recomputed.
        /// </summary>
        public async Task OnDeleteUnavailableItem(CartItemUnavailableViewModel item)
        {
            var cartItem = _cart.GetUnavailableFirst(item.ProductOffer);
            await _cart.RemoveUnavailableItem(cartItem);
            RefreshCanExpandState();
            UpdateWarningMessage();
        }

        /// <summary>
        /// Adds one basket step. Example: with a step of 0.5, a quantity of 1.5 becomes 2.0.
        /// </summary>
        private async Task OnItemIncrease(CartItemViewModel item)
        {
            var cartItem = _cart.GetFirst(item.ProductOffer);
            await _cart.IncrementItemQty(cartItem, item.ProductOffer.BasketStep);
        }

        /// <summary>
        /// When one more step down would leave less than one step, the delete confirmation opens
        /// instead. Example: with step 1, quantity 1 opens the dialog and quantity 2 becomes 1.
        /// With step 0.5, quantity 0.5 opens it and 1.0 becomes 0.5.
        /// </summary>
        private async Task OnItemDecrease(CartItemViewModel item)
        {
            if ((decimal)item.QtyValue < (decimal)(2 * item.BasketStep - double.Epsilon))
            {
                OpenDeleteItemDialogCommand.Trigger(item);
            }
            else
            {
                var cartItem = _cart.GetFirst(item.ProductOffer);
                await _cart.DecrementItemQty(cartItem, item.ProductOffer.BasketStep);
            }
        }

        /// <summary>
        /// Stores the handler's result as the row's manual input value, so the field shows what was
        /// accepted.
        /// </summary>
        public void OnQtyEnteredManually(CartItemViewModel cartItemViewModel, string newQtyWithAlias)
        {
            var cartProduct = _cart.GetFirst(cartItemViewModel.ProductOffer);
            cartItemViewModel.ManualInputQty = _manualQtyHandler.OnQtyEnteredManually(
                cartProduct,
                cartItemViewModel,
                newQtyWithAlias);
        }

        /// <summary>
        /// Normalizes the typed value and compares it with the cart quantity within 0.0001. If
        /// unchanged, the input is reset to the current quantity. If the new value is zero, the
        /// item is removed and the adult notice refreshed. The quantity change call then runs with
        /// the new value and basket step.
        /// </summary>
        public async Task OnChangeQtyDoneButtonClick(CartItemViewModel cartItemViewModel)
        {
            var productOffer = _cart.GetFirst(cartItemViewModel.ProductOffer);
            var newQty = _manualQtyHandler.NormalizeQtyIfNeeded(cartItemViewModel, productOffer);
            if (Math.Abs(newQty - productOffer.Qty) < 0.0001)
            {
                cartItemViewModel.ManualInputQty = cartItemViewModel.Qty;
                return;
            }

            if (Math.Abs(newQty) < 0.0001)
            {
                await _cart.RemoveItem(productOffer);
                RefreshAdultInformers();
            }

            await _cart.ChangeItemQty(productOffer, newQty, cartItemViewModel.ProductOffer.BasketStep);
            cartItemViewModel.ManualInputQty = cartItemViewModel.Qty;
        }

        /// <summary>
        /// Only clears the notice. Setting it to true is left to UpdateWarningMessage.
        /// </summary>
        private void RefreshAdultInformers()
        {
            if (!_cart.Items.Any(c => c.IsAdult))
            {
                IsAdultInCart = false;
            }
        }

        /// <summary>
        /// With selected modifications, a row matches when the ids match and each row modification
        /// key equals the offer's key for the same code. Without modifications, the id must be
        /// unique, because SingleOrDefault throws on duplicates. Any exception is reported and
        /// yields null.
        /// </summary>
        private CartItemViewModel? GetFirstViewModel(ProductOffer product)
        {
            try
            {
                return (product.SelectedModifications.Any()
                    ? Items.Where(p => p.Id == product.Id).FirstOrDefault(c => c.ProductSelectedModifications.All(m => m.Value?.Key == product.SelectedModifications.FirstOrDefault(a => a.Code == m.Code)?.Value?.Key))
                    : Items.SingleOrDefault(p => p.Id == product.Id))!;
            }
            catch (Exception ex)
            {
                DevAnalytics.Report("Cart GetFirstViewModel() Error", ex);
                return null;
            }
        }

        /// <summary>
        /// IsInputViewVisible raises no change notification. It is set before the dialog command
        /// fires.
        /// </summary>
        public void OnQtyLabelTap(CartItemViewModel item)
        {
            IsInputViewVisible = true;
            ShowQtyDialogCommand.Trigger(item);
        }

        public void OnAddressCheckClicked()
        {
            OpenAddressCheckCommand.Trigger(new AddressViewModel.Parameter(ReceivingMethod.RegionDefault, AddressViewModel.NavigatedFrom.Cart));
        }

        public void OnRetryButtonClick()
        {
            _retry.Trigger();
        }

        /// <summary>
        /// A non-forced UpdateCartState. The retry button only recovers the cart, not the store.
        /// </summary>
        private Task OnRetry(Unit arg) => UpdateCartState();

        /// <summary>
        /// A null offer makes the row lookup fail inside its catch, so no row is updated. In Empty
        /// state a count change means items are back, so a non-forced store update runs.
        /// </summary>
        private void OnItemCountChanged(ProductOffer? model)
        {
            var item = GetFirstViewModel(model!);
            if (item is not null && model is not null)
            {
                item.QtyValue = model.Qty;
            }

            if (State == VisualState.Empty)
            {
                _updateStoreSubject.Trigger(false);
            }
        }

        /// <summary>
        /// Runs on the main thread for every cart change and once at start. Each total setter
        /// raises its own dependents. Empty is entered only when the cart has no items and no
        /// unavailable items.
        /// </summary>
        private void OnCartChanged()
        {
            var totalQty = _cart.TotalItemsQty;

            TotalDiscountValue = GetTotalDiscountValue();
            TotalItemsPriceValue = GetTotalItemsPriceValue();
            // The ordinary and reserved subtotals use old prices, the same basis as
            // TotalItemsPriceValueIgnoreDiscount.
            TotalCartItemsPriceValue = GetCartItemsPriceValue(false, false);
            TotalReservedItemsPriceValue = GetCartItemsPriceValue(true, false);
            TotalItemsPriceValueIgnoreDiscount = GetTotalItemsPriceValue(false);

            if (totalQty == 0 && _cart.ItemsUnavailable.Count == 0)
            {
                State = VisualState.Empty;
            }

            ItemCount = totalQty > 0 ? totalQty.ToString() : null;
            RefreshItems();

            TotalItemsPriceText = Items.Any() ? $"Товары ({_cart.TotalItemsQty})" : $"Резерв ({_cart.TotalItemsQty})";
            // The bare count shows only when the expandable breakdown is hidden.
            TotalItemsCountText = ExpandableHidden ? $"({_cart.TotalItemsQty})" : string.Empty;
            RefreshCanExpandState();
            UpdateWarningMessage();
            UpdateReceiveMethodProgress();
            RaisePropertyChanged(nameof(ReceiveMethodProgress));
            RaisePropertyChanged(nameof(StoreMinPriceValue));
            RaisePropertyChanged(nameof(IsDelayedCashbackTextVisible));
        }

        /// <summary>
        /// The queries are deferred, so the factories run and _cart.Items is read when the lists
        /// consume them inside the main-thread callback. iOS uses ReplaceRange and other platforms
        /// use SwitchTo. Each new row joins CloseDisposable.
        /// </summary>
        private void RefreshItems()
        {
            var items = _cart.Items.Where(item => !item.IsAdult)
                                    .Select(p => _itemFactory(p).AddTo(CloseDisposable));
            var reservedItems = _cart.Items.Where(item => item.IsAdult)
                                    .Select(p => _itemFactory(p).AddTo(CloseDisposable));
            var unavailableItems = _cart.ItemsUnavailable.Select(_unavailableItemFactory);

            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    Items.ReplaceRange(items);
                    ItemsReserved.ReplaceRange(reservedItems);
                    ItemsUnavailable.ReplaceRange(unavailableItems);
                }
                else
                {
                    Items.SwitchTo(items);
                    ItemsReserved.SwitchTo(reservedItems);
                    ItemsUnavailable.SwitchTo(unavailableItems);
                }
            });
        }

        /// <summary>
        /// Collapses the breakdown when it can no longer expand, then re-announces both flags.
        /// </summary>
        private void RefreshCanExpandState()
        {
            if (!CanExpand)
            {
                IsExpanded = false;
            }

            RaisePropertyChanged(nameof(CanExpand));
            RaisePropertyChanged(nameof(ExpandableHidden));
        }

        /// <summary>
        /// Order matters. The store is refreshed before the cart fetch, and the fetch sets
        /// CurrentDeliveryPriceValue before the branches below format DeliveryPrice from it. Then
        /// mode, address, validity, weight limit and delivery price are set per method. Finally the
        /// free-delivery threshold is chosen, progress and warnings are recomputed and the loyalty
        /// region is checked.
        /// </summary>
        private async Task UpdateStore(bool forceRefresh = false)
        {
            await _ecomContext.RefreshCurrentStore();
            await UpdateCartState(forceRefresh);

            // Unlike the constructor, any other method, RegionDefault included, falls back to the
            // delivery label.
            ReceivingMethodPriceText = _ecomContext.ReceivingMethod switch
            {
                ReceivingMethod.ExpressDelivery => "Экспресс-доставка",
                ReceivingMethod.Delivery => "Доставка",
                ReceivingMethod.Pickup => "Самовывоз",
                ReceivingMethod.CarPickup => "Авто",
                _ => "Доставка"
            };
            var deliveryAddress = _ecomContext.DeliveryAddress;

            // Pickup modes are free and use the store address. Validity depends on whether the
            // store offers that kind of pickup.
            if (_ecomContext.ReceivingMethod == ReceivingMethod.Pickup)
            {
                ReceiveMode = ReceivingMethod.Pickup;

                ReceiveAddress = _ecomContext.ActiveStore.Address;
                IsAddressValid = _ecomContext.ActiveStore.HasStorePickUp;
                StoreMaxWeightValue = _ecomContext.ActiveStore.MaxPickupWeightKg;

                StoreDeliveryPriceValue = 0;
                DeliveryPrice = "Бесплатно";
            }
            else if (_ecomContext.ReceivingMethod == ReceivingMethod.CarPickup)
            {
                ReceiveMode = ReceivingMethod.CarPickup;

                ReceiveAddress = _ecomContext.ActiveStore.Address;
                IsAddressValid = _ecomContext.ActiveStore.HasCarPickup;
                StoreMaxWeightValue = _ecomContext.ActiveStore.MaxCarPickupWeightKg;

                StoreDeliveryPriceValue = 0;
                DeliveryPrice = "Бесплатно";
            }
            else if (_ecomContext.ReceivingMethod == ReceivingMethod.Delivery && (deliveryAddress != null || _ecomContext.ActiveStore != null))
            {
                ReceiveMode = ReceivingMethod.Delivery;

                ReceiveAddress = deliveryAddress?.AddressLine ?? _ecomContext.ActiveStore.Address;
                IsAddressValid = _ecomContext.ActiveStore.HasDelivery;

                StoreDeliveryPriceValue = _cart.DeliveryTotalPrice;
                DeliveryPrice = $"{CurrentDeliveryPriceValue:C0}";

                StoreMaxWeightValue = _ecomContext.ActiveStore.MaxDeliveryWeightKg;

                if (StoreDeliveryPriceValue == 0)
                {
                    DeliveryPrice = "Бесплатно";
                }
            }
            else if (_ecomContext.ReceivingMethod == ReceivingMethod.ExpressDelivery && (deliveryAddress != null || _ecomContext.ActiveStore != null))
            {
                ReceiveMode = ReceivingMethod.ExpressDelivery;

                ReceiveAddress = deliveryAddress?.AddressLine ?? _ecomContext.ActiveStore.Address;
                IsAddressValid = _ecomContext.ActiveStore.HasExpressDelivery;
                StoreDeliveryPriceValue = _cart.DeliveryTotalPrice;
                DeliveryPrice = $"{CurrentDeliveryPriceValue:C0}";

                StoreMaxWeightValue = _ecomContext.ActiveStore.ExpressWeightMax;

                if (StoreDeliveryPriceValue == 0)
                {
                    DeliveryPrice = "Бесплатно";
                }
            }
            else if (deliveryAddress == null)
            {
                IsAddressValid = false;
                ReceiveMode = ReceivingMethod.RegionDefault;

                ReceiveAddress = _ecomContext.ActiveStore.City.Name + ", Укажите адрес доставки";
                StoreDeliveryPriceValue = _cart.DeliveryTotalPrice;
                DeliveryPrice = $"{CurrentDeliveryPriceValue:C0}";

                StoreMaxWeightValue = _ecomContext.ActiveStore.MaxDeliveryWeightKg;

                if (StoreDeliveryPriceValue == 0)
                {
                    DeliveryPrice = "Бесплатно";
                }
            }

            // With nothing selected in the element, ordering stays blocked whatever the store
            // supports.
            if (!ReceiveMethodViewModel.IsReceiveMethodSelected)
            {
                IsAddressValid = false;
            }

            RaisePropertyChanged(nameof(StoreMinPriceValue));
            RaisePropertyChanged(nameof(MinOrderSumText));
            RaisePropertyChanged(nameof(ReceiveMethodLabel));
            RaisePropertyChanged(nameof(ReceiveAddress));
            RaisePropertyChanged(nameof(OrderEnabled));
            RaisePropertyChanged(nameof(OrderButtonTitle));
            RaisePropertyChanged(nameof(IsDeliveryInfoVisible));

            // Express delivery has its own free threshold. Every other mode uses the ordinary
            // free-delivery threshold.
            StoreFreeDeliveryPriceValue = ReceiveMode == ReceivingMethod.ExpressDelivery
                ? _ecomContext.ActiveStore.MinCosts.MinCostForFreeExpressDelivery
                : _ecomContext.ActiveStore.MinCosts.MinCostForFreeDelivery;
            UpdateReceiveMethodProgress();
            RaisePropertyChanged(nameof(ReceiveMethodProgress));
            RaisePropertyChanged(nameof(OverweightWarningDescription));
            RaisePropertyChanged(nameof(FreeDeliveryText));
            UpdateWarningMessage();
            await ShowChangeInLoyaltyRegion();
        }

        /// <summary>
        /// For pickup modes only the minimum matters: red below it, green otherwise. For delivery,
        /// a total above the free threshold is orange when the overweight surcharge applies and
        /// green otherwise. Below that, a total under the minimum is red and anything between is
        /// orange. Example: minimum 1000, free 3000, total 2000 gives
        /// OrangeIncreasePriceForFreeDelivery.
        /// </summary>
        public ProgressState GetProgressStatus()
        {
            if (!ReceiveMode.IsDelivery())
            {
                if (!PriceMoreThanMinStorePrice)
                {
                    return ProgressState.RedLessThanStoreMinPrice;
                }

                return ProgressState.GreenFreeDelivery;
            }

            if (IsFreeDelivery)
            {
                if (IsFreeDeliveryOverweight)
                {
                    return ProgressState.OrangeOverweight;
                }

                return ProgressState.GreenFreeDelivery;
            }

            if (!PriceMoreThanMinStorePrice)
            {
                return ProgressState.RedLessThanStoreMinPrice;
            }

            return ProgressState.OrangeIncreasePriceForFreeDelivery;
        }

        /// <summary>
        /// Uses two thresholds, the minimum order and the free-delivery threshold; for pickup both
        /// are the pickup minimum. Pickup fills 0 to 100 against the minimum. Delivery fills the
        /// first half up to the minimum and the second half between the thresholds. Example:
        /// thresholds 1000 and 3000 with a total of 2000 give 50 + 25 = 75 and two parts; a total
        /// of 500 gives 25 + 0.
        /// </summary>
        private void UpdateReceiveMethodProgress()
        {
            (float step1Cost, float step2Cost) = ReceiveMode switch
            {
                ReceivingMethod.Pickup or ReceivingMethod.CarPickup => (_ecomContext.ActiveStore.MinCosts.GetMinCost(ReceiveMode, IsAdultInCart), _ecomContext.ActiveStore.MinCosts.GetMinCost(ReceiveMode, IsAdultInCart)),
                ReceivingMethod.ExpressDelivery => (_ecomContext.ActiveStore.MinCosts.GetMinCost(ReceivingMethod.ExpressDelivery, IsAdultInCart), _ecomContext.ActiveStore.MinCosts.MinCostForFreeExpressDelivery),
                _ => (_ecomContext.ActiveStore.MinCosts.GetMinCost(ReceivingMethod.Delivery, IsAdultInCart), _ecomContext.ActiveStore.MinCosts.MinCostForFreeDelivery),
            };
            var currentPrice = (float)TotalItemsPriceValue;

            switch (ReceiveMode)
            {
                case ReceivingMethod.Pickup:
                case ReceivingMethod.CarPickup:
                    ReceiveMethodProgress = (int)(Math.Min(currentPrice / step1Cost, 1) * 100);
                    ReceiveMethodProgressTwoParts = false;
                    break;
                default:
                    ReceiveMethodProgress = (int)(Math.Min(currentPrice / step1Cost, 1) * 50)
                        + (int)(((currentPrice - step1Cost) / (step2Cost - step1Cost)).Clamp(0.0f, 1.0f) * 50);
                    ReceiveMethodProgressTwoParts = ReceiveMethodProgress < 100;
                    break;
            }

            // Text and description are rewritten only inside the ranges below. A total exactly
            // equal to a threshold keeps the previous text.
            if (currentPrice < step1Cost)
            {
                ReceiveMethodProgressText = MinOrderSumText;
                ReceiveMethodProgressDescription = string.Empty;
            }

            if (currentPrice > step1Cost && currentPrice < step2Cost)
            {
                ReceiveMethodProgressText = "Платная доставка";
                ReceiveMethodProgressDescription = FreeDeliveryText;
            }

            IsFreeDeliveryOverweight = false;
            if (currentPrice > step2Cost)
            {
                // Overweight needs a total above the free threshold, a weight above the store's
                // standard weight for the mode, and a reported base price or surcharge. The bar
                // then draws as one part with the surcharge text.
                IsFreeDeliveryOverweight = TotalItemsWeightValue > _ecomContext.ActiveStore.GetStandardWeightForDeliveryType(ReceiveMode) && (DeliveryPriceSummary != decimal.Zero || DeliveryOverPriceSummary != decimal.Zero);
                if (IsFreeDeliveryOverweight)
                {
                    ReceiveMethodProgressTwoParts = false;
                    ReceiveMethodProgressText = $"Доплата за вес более {_ecomContext.ActiveStore.GetStandardWeightForDeliveryType(ReceiveMode):F1} кг";
                }
                else
                {
                    ReceiveMethodProgressText = ReceiveMode switch
                    {
                        ReceivingMethod.Delivery => "Доставка бесплатно",
                        ReceivingMethod.ExpressDelivery => "Доставка бесплатно",
                        ReceivingMethod.Pickup => "Самовывоз бесплатно",
                        ReceivingMethod.CarPickup => "Маркетон Авто бесплатно",
                        _ => "Доставка бесплатно"
                    };
                    ReceiveMethodProgressDescription = string.Empty;
                }
            }
        }

        /// <summary>
        /// Chooses the ending from the last two digits. Counts 10 to 19 take the plural ending;
        /// otherwise a last digit of 1 takes the singular ending and any other digit the plural.
        /// Examples: 1 and 21 are singular, 11 and 5 plural.
        /// </summary>
        private string GetItemsUnavailableWarningMessage(int count)
        {
            var lastTenDigits = count % 10;
            var postfix = (count % 100) / 10 == 1 ? "ов" : lastTenDigits == 1 ? "а" : "ов";
            return $"Нет в наличии {count} товар{postfix}.";
        }

        /// <summary>
        /// The adult flag is read from the reserved rows. The warning text changes only when
        /// unavailable items exist; otherwise the visibility flag alone hides it.
        /// </summary>
        private void UpdateWarningMessage()
        {
            IsOverweightWarningVisible = !IsWeightValid;
            IsWarningVisible = HasUnavailableItems;
            if (HasUnavailableItems)
            {
                WarningMessage = NotAvailableWarningMessage;
                WarningDescription = "Перейти к отсутствующим товарам";
            }

            IsAdultInCart = ItemsReserved.Any(c => c.IsAdult);
        }

        /// <summary>
        /// Full cart refresh with visible state. On failure it shows the translated error and
        /// reports analytics. An empty cart goes to Empty. Otherwise it applies delivery totals and
        /// weight, then warnings and progress. For checkout the tab bar stays hidden and State
        /// stays InProgress.
        /// </summary>
        private async Task<Result<CartModel, DomainError>> UpdateCartState(bool forceRefresh = false, bool forCheckout = false)
        {
            TabBarVisible = !forCheckout;
            State = VisualState.InProgress;
            // The favorites and last-order lookups run fire-and-forget alongside the fetch and
            // feed the empty-cart buttons.
            UpdateFavoritesAvailability().SafeFireAndForget();
            UpdateLastCompletedOrder().SafeFireAndForget();

            // Either flag forces the cart to refresh.
            var cartResult = await _cart.Update(forceRefresh || forCheckout);

            if (cartResult.IsFailure)
            {
                (ErrorTitle, ErrorMessage) = _errorTranslator.Translate(cartResult.Error);
                State = VisualState.Error;
                TabBarVisible = true;

                // The error's type name and message are sent as the errorId attribute.
                AppAnalytics.AppMetrica.TrackEvent("cartError", ("errorId", $"{cartResult.Error.GetType().Name}: {cartResult.Error.Message ?? string.Empty}"));
                return cartResult;
            }

            if (cartResult.Value.Items.Count == 0 && cartResult.Value.ItemsUnavailable.Count == 0)
            {
                State = VisualState.Empty;
                TabBarVisible = true;
                return cartResult;
            }

            // The delivery total is truncated to whole units for the grand total, while the label
            // is formatted from the original value.
            CurrentDeliveryPriceValue = (int)cartResult.Value.DeliveryTotalPrice;
            TotalItemsWeightValue = cartResult.Value.TotalWeight;
            DeliveryPrice = cartResult.Value.DeliveryTotalPrice == 0 ? "Бесплатно" : $"{cartResult.Value.DeliveryTotalPrice:C0}";

            DeliveryPriceSummary = cartResult.Value.DeliveryPrice;
            DeliveryOverPriceSummary = cartResult.Value.DeliveryOverPrice;

            UpdateWarningMessage();
            UpdateReceiveMethodProgress();

            RaisePropertyChanged(nameof(ReceiveMethodProgress));
            if (!forCheckout)
            {
                State = VisualState.Default;
            }

            TabBarVisible = !forCheckout;
            return cartResult;
        }

        /// <summary>
        /// Task.Yield lets UpdateCartState continue first. The flag is reset, then the favorites
        /// call runs on the thread pool, and a null or empty result hides the button. Analytics is
        /// sent only if the screen is already Empty.
        /// </summary>
        private async Task UpdateFavoritesAvailability()
        {
            await Task.Yield();
            IsFavoritesAvailable = false;

            var favorites = await Task.Run(() => _favorites.GetFavoritesFromApi(""));
            IsFavoritesAvailable = favorites?.Any() ?? false;

            if (IsFavoritesAvailable && State == VisualState.Empty)
            {
                Task.Run(() => AppAnalytics.Ecom.TrackEmptyCartFavoritesShown()).SafeFireAndForget();
            }
        }

        /// <summary>
        /// Same pattern as UpdateFavoritesAvailability: reset to null, fetch orders on the thread
        /// pool, and report analytics only in Empty state.
        /// </summary>
        private async Task UpdateLastCompletedOrder()
        {
            await Task.Yield();
            LastCompletedOrder = null;

            var orders = await Task.Run(() => _ordersService.GetOrdersAsync(1, 10));
            if (orders.IsSuccess && orders.Value?.Any() == true)
            {
                // Newest first, then the first completed or delivered order in the fetched list,
                // or null if there is none.
                LastCompletedOrder = orders.Value
                    .OrderByDescending(i => i.CreatedAt)
                    .Where(i => i.Status is CustomerStatus.Completed or CustomerStatus.Delivered)
                    .FirstOrDefault();
            }

            if (LastCompletedOrder is not null && State == VisualState.Empty)
            {
                Task.Run(() => AppAnalytics.Ecom.TrackEmptyCartRepeatLastOrderShown()).SafeFireAndForget();
            }
        }

        /// <summary>
        /// Coalesces bursts of remote-cart events. Example: events at 0, 0.3 and 0.6 seconds get
        /// ids 1, 2 and 3, and after each one-second delay only id 3 still matches and fetches. The
        /// id is checked again after the fetch, so a newer event also drops a slower response.
        /// State changes only on failure or an empty cart.
        /// </summary>
        private async Task UpdateCartStateSilent()
        {
            await Task.Yield();
            var requestId = Interlocked.Increment(ref _cartUpdateRequestId);

            await Task.Delay(1000);
            if (requestId != _cartUpdateRequestId)
            {
                return;
            }

            var cartResult = await Task.Run(() => _remoteCartService.Items());
            if (requestId != _cartUpdateRequestId)
            {
                return;
            }

            if (cartResult.IsFailure)
            {
                (ErrorTitle, ErrorMessage) = _errorTranslator.Translate(cartResult.Error);
                State = VisualState.Error;
                return;
            }

            if (cartResult.Value.Items.Count == 0 && cartResult.Value.ItemsUnavailable.Count == 0)
            {
                await UpdateCartState(); // точно empty
                return;
            }

            // A subtotal that differs from the local old-price total by more than 1 is only
            // logged; the local totals stay as they are.
            if (Math.Abs(cartResult.Value.Subtotal - TotalItemsPriceValueIgnoreDiscount) > 1.0M)
            {
                _logService.LogInfo(nameof(CartScreenViewModel), $"полученная корзина не соответствует расчётным данным:{cartResult.Value.Subtotal} != {TotalItemsPriceValueIgnoreDiscount}",
                    LogType.UserAction, SystemType.MobileApp);
            }

            CurrentDeliveryPriceValue = (int)cartResult.Value.DeliveryTotalPrice;
            TotalItemsWeightValue = cartResult.Value.TotalWeight;
            DeliveryPrice = cartResult.Value.DeliveryTotalPrice == 0 ? "Бесплатно" : $"{cartResult.Value.DeliveryTotalPrice:C0}";

            DeliveryPriceSummary = cartResult.Value.DeliveryPrice;
            DeliveryOverPriceSummary = cartResult.Value.DeliveryOverPrice;

            RaisePropertyChanged(nameof(OrderEnabled));
            RaisePropertyChanged(nameof(OrderButtonTitle));
            RaisePropertyChanged(nameof(IsDeliveryInfoVisible));
            UpdateReceiveMethodProgress();
            RaisePropertyChanged(nameof(ReceiveMethodProgress));
            UpdateWarningMessage();
        }

        /// <summary>
        /// Snapshots ordinary and unavailable items before clearing, so a removal event can be sent
        /// for each one only after the clear succeeds.
        /// </summary>
        private async Task ClearCart()
        {
            State = VisualState.InProgress;

            var cartItems = _cart.Items.ToList();
            cartItems.AddRange(_cart.ItemsUnavailable);

            var result = await _cart.Clear();
            if (result.IsFailure)
            {
                State = VisualState.Error;
                return;
            }

            foreach (var item in cartItems)
            {
                AppAnalytics.Ecom.RemoveFromCart(item);
            }

            State = VisualState.Empty;
        }

        /// <summary>
        /// Rebuilds the replacement cache from scratch. It iterates a snapshot of the unavailable
        /// items, because each await lets the cart change. Each product asks for alternatives by
        /// its id and the active store, and failed lookups are skipped. HasReplacements is true
        /// only if at least one lookup succeeded.
        /// </summary>
        private async Task CheckUnavailableItems()
        {
            _cachedReplacements.Clear();
            HasReplacements = false;

            var stockId = _ecomContext.ActiveStore.Id.ToString();
            foreach (var product in _cart.ItemsUnavailable.ToArray())
            {
                var code = product.GimaId;

                var listItem =
                    await _recommendationService.Get(new AlternativesAlgorithm(code,
                        stockId));
                if (!listItem.IsFailure)
                {
                    _cachedReplacements.Add(new ProductsReplacementViewModel.ReplacementData(product, listItem.Value));
                }
            }

            HasReplacements = _cachedReplacements.Count > 0;
        }

        /// <summary>
        /// Passes the cached list as gathered by the last CheckUnavailableItems run.
        /// </summary>
        public void GoToReplacements()
        {
            NavigateReplacementCommand.Trigger(
                new ProductsReplacementViewModel.Parameter(_cachedReplacements));
        }

        /// <summary>
        /// Link action behind the loyalty-program phrase in both informer texts.
        /// </summary>
        private void ShowLoyaltyRules()
        {
            OnLoyaltyPolicyCommand.Trigger(new InfoPageViewModel.Parameter(InfoType.LoyaltyPolicy));
        }

        private void ShowStampsRules()
        {
            OnLoyaltyPolicyCommand.Trigger(new InfoPageViewModel.Parameter(InfoType.StampsPolicy));
        }

        /// <summary>
        /// Finds the active store's city in the city list by FiasId. On a failed call or no match,
        /// IsInLoyalty keeps its previous value.
        /// </summary>
        private async Task ShowChangeInLoyaltyRegion()
        {
            var cities = await _storeService.Cities();
            if (cities.IsFailure)
            {
                return;
            }

            var city = cities.Value.FirstOrDefault(region => region.FiasId == _ecomContext.ActiveStore.City.FiasId);
            if (city == null)
            {
                return;
            }

            IsInLoyalty = city.IsInLoyalty;
        }

        /// <summary>
        /// Sums price times quantity over the items whose IsAdult equals the flag. Without
        /// discount, OldPrice is used when present. Example: OldPrice 120, Price 100, Qty 2 gives
        /// 240, or 200 with discount.
        /// </summary>
        private decimal GetCartItemsPriceValue(bool shouldFilterReservedItems, bool withDiscount = true)
        {
            return _cart.Items.Where(item => item.IsAdult == shouldFilterReservedItems).Sum(item => (decimal)(((!withDiscount ? item.OldPrice : null) ?? item.Price) * item.Qty));
        }

        /// <summary>
        /// Sums over every item, but the old price is used only when it is positive; a missing or
        /// zero OldPrice falls back to Price.
        /// </summary>
        private decimal GetTotalItemsPriceValue(bool withDiscount = true)
        {
            var totalPriceValue = 0.0M;
            foreach (var item in _cart.Items)
            {
                totalPriceValue += (decimal)((!withDiscount && item.OldPrice > 0 ? item.OldPrice!.Value : item.Price) * item.Qty);
            }

            return totalPriceValue;
        }

        /// <summary>
        /// Adds each item's discount times its quantity, and items without a discount add nothing.
        /// Example: a discount of 15 on 3 units adds 45.
        /// </summary>
        private decimal GetTotalDiscountValue()
        {
            var totalDiscountValue = 0.0M;
            foreach (var item in _cart.Items)
            {
                if (item.Discount != null)
                {
                    totalDiscountValue += (decimal)(item.Discount.Value * item.Qty);
                }
            }

            return totalDiscountValue;
        }

        /// <summary>
        /// Subscribes to Empty transitions first, so the empty-screen blocks load whenever the cart
        /// empties. It then loads the related block once and awaits it. Later item changes reload
        /// that block only while the cart has items, and newly added unavailable items start a
        /// replacement search.
        /// </summary>
        private async Task SetupRecommendations()
        {
            this.OnPropertyChanges(x => x.State).Where(x => x == VisualState.Empty)
                .PerformDebouncingTask(OnEmptyScreenShown)
                .Subscribe()
                .AddTo(CloseDisposable);
            await LoadRecommendations();

            _cart.Items.CollectionChangedAsObservable()
                .Where(x => _cart.Items.Count > 0)
                .PerformSamplingTask(LoadRecommendations)
                .Subscribe()
                .AddTo(CloseDisposable);

            _cart.ItemsUnavailable.CollectionChangedAsObservable()
                .Where(x => x?.NewItems?.Count > 0)
                .PerformSamplingTask(CheckUnavailableItems)
                .Subscribe()
                .AddTo(CloseDisposable);
        }

        /// <summary>
        /// One related-products request built from the ids of all current cart items and the active
        /// store.
        /// </summary>
        private Task LoadRecommendations()
        {
            var ids = _cart.Items.Select(x => x.GimaId).ToArray();
            var request = new RecommendationBuilder()
            .AddRelated(
                    title: "С этим покупают",
                    identifier: "cart_related",
                    stockId: _ecomContext.ActiveStore.Id.ToString(),
                    productIds: ids)
            .Build();

            return Recommendations.Load(request);
        }

        /// <summary>
        /// Sends the empty-cart analytics event without waiting, then returns the empty-screen
        /// recommendation load.
        /// </summary>
        private Task OnEmptyScreenShown()
        {
            Task.Run(() => AppAnalytics.Ecom.OpenEmptyCartScreenWithToCatalogueButton()).SafeFireAndForget();
            return LoadRecommendationsForEmptyScreen();
        }

        /// <summary>
        /// Three personal blocks for the active store: viewed, suggested and previously ordered.
        /// Existing results are replaced and the chevron button is hidden. Load runs on the thread
        /// pool.
        /// </summary>
        private Task LoadRecommendationsForEmptyScreen()
        {
            var storeId = _ecomContext.ActiveStore.Id.ToString();
            var request = new RecommendationBuilder()
                        .AddPersonalViewed(
                            title: "Вы смотрели",
                            identifier: "empty_cart_personal_viewed",
                            stockId: storeId)
                        .AddPersonal(
                            title: "Вам может понравиться",
                            identifier: "cart_empty_screen",
                            stockId: storeId)
                        .AddPersonalOrdered(
                            title: "Уже покупали",
                            identifier: "empty_cart_personal_ordered",
                            stockId: storeId)
                        .SetRefreshMode(RefreshMode.ReplaceExisting)
                        .ShowShevronButton(false)
                        .Build();

            return Task.Run(() => this.EmptyRecommendations.Load(request));
        }
    }
}
