/*
 * Loads one order by the id in Parameter, turns its fields into ready-to-bind texts and flags for
 * an order details screen, and handles the screen's actions: repeat, cancel, pay, and the arrival
 * or pickup dialog. LoadOrder is the central path. It runs on resume, through the ReloadOrder
 * subject, after a cancellation and after a failed payment check. It fetches the order, assigns
 * Order (which raises every computed property), fills the stored texts in SetProperties, and
 * rebuilds the product list on the main thread. Navigation and dialogs are not opened here: each
 * is signalled through a private Subject that the view observes through a debounced public
 * observable. The command subscriptions and the product view models are tied to CloseDisposable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Text;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Drive;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Profile.Orders.Dto;
using Lanmerio.Common.Profile.Orders.Enums;
using Lanmerio.Common.Profile.Orders.Extensions;
using Lanmerio.Common.Profile.Orders.Models;
using Lanmerio.Common.Profile.Orders.Services;
using CSharpFunctionalExtensions;
using DryIoc.ImTools;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.Profile.Orders
{
    [RequiresAuthorization]
    public class OrderDetailsViewModel : ScreenViewModel
    {
        private readonly Parameter _parameter;
        private readonly IOrdersService _ordersService;
        private readonly IOrderCancellationReasonsService _orderCancellationReasonsService;
        private readonly IUserContext _userContext;
        private readonly IEcomImageLinkProvider _ecomImageLinkProvider;
        private readonly DefaultErrorTranslator _defaultErrorTranslator;
        /// <summary>
        /// Builds one row view model per product; LoadOrder passes CloseDisposable as the
        /// collection, so the rows share the screen's lifetime.
        /// </summary>
        private readonly Func<ProductModel, ICollection<IDisposable>, OrderDetailProductItemViewModel> _viewModelFactory;
        private readonly IInfoMessageService _infoMessageService;
        private readonly INavigationService _navigationService;
        private readonly ICancelOrderManager _cancelOrderManager;
        private readonly Ecom.Cart.Cart _cart;
        private readonly PaymentUrlHelper _paymentUrlHelper;
        /// <summary>
        /// Each subject below is pushed from an action method and observed by the view through the
        /// matching debounced public property.
        /// </summary>
        private readonly Subject<OrderModel> _orderOnLoad = new ();
        private readonly Subject<ProductDetailsViewModel.Parameter> _navigateToProductDetails = new ();
        private readonly Subject<Unit> _openCart = new ();
        private readonly Subject<AskIsPersonArrivedViewModel.Parameter> _openIsArrivedDriveDialog = new ();
        private readonly Subject<IssuingAreaViewModel.Parameter> _openGetOrderDialog = new ();
        private readonly Subject<Unit> _openDoYouWantToCancelOrderDialog = new ();
        private readonly Subject<Unit> _reloadOrder = new ();
        private readonly CultureInfo _numbersCulture = CultureInfo.InvariantCulture;
        /// <summary>
        /// A copy of the invariant number format with a space as the group separator, so "#,0.00"
        /// renders 12345.6 as "12 345.60".
        /// </summary>
        private readonly NumberFormatInfo _priceFormat;
        private VisualState _state;
        /// <summary>
        /// Starts as a new, empty OrderModel rather than null, and stays so until LoadOrder assigns
        /// the fetched order.
        /// </summary>
        private OrderModel _order = new ();
        private OrderItemHeaderVm? _headerItem;
        /// <summary>
        /// Starts as a one-element array holding an empty string; SetProperties replaces it only
        /// when the order has self-pickup point info.
        /// </summary>
        private string[] _pickupPointImages = { string.Empty };
        private CustomerStatus _status;

        /// <summary>
        /// Wired in the constructor to run OpenPayment through PerformDebouncingTask.
        /// </summary>
        public UICommand PayCommand { get; } = new ();

        /// <summary>
        /// Triggered at the end of OpenPayment with the checkout parameter built from the order's
        /// payment URL.
        /// </summary>
        public UICommand<CheckoutWebViewModel.Parameter> OpenPaymentCommand { get; } = new ();

        /// <summary>
        /// The computed properties that read the order have no backing fields, so the setter raises
        /// a change for each of them. A new property derived from Order must be added to this list,
        /// or the view will not refresh it after a reload.
        /// </summary>
        private OrderModel Order
        {
            get => _order;
            set
            {
                if (Equals(_order, value))
                    return;

                _order = value;
                RaisePropertyChanged(nameof(DeliveryMethodLabel));
                RaisePropertyChanged(nameof(DeliveryDateLabel));
                RaisePropertyChanged(nameof(CarPickupAddress));
                RaisePropertyChanged(nameof(IsLanmerioDriveOrder));
                RaisePropertyChanged(nameof(IsReadyToReceive));
                RaisePropertyChanged(nameof(DeliveryPriceTitle));
                RaisePropertyChanged(nameof(IsPickupOrder));
                RaisePropertyChanged(nameof(StoreHasPickupPoint));
                RaisePropertyChanged(nameof(Order));
                RaisePropertyChanged(nameof(ReadyToReceiveButtonText));
            }
        }

        private string _deliveryAddressText = string.Empty;
        private string _storeAddressText = string.Empty;
        private string _storeNameText = string.Empty;
        private string _description = string.Empty;
        private string _shopImage;
        private string _deliveryDateText = string.Empty;
        private string _paymentTypeText = string.Empty;
        private string _weightText = string.Empty;
        private string _qtyPriceSumLabel = string.Empty;
        private string _qtyPriceSumText = string.Empty;
        private string _deliveryPriceText = string.Empty;
        private bool _pointsPaymentVisible;
        private string _pointsPaymentValue = string.Empty;
        private string _generalPriceText = string.Empty;
        private bool _isCancelButtonVisible;
        private bool _paymentAvailable;
        private string _orderQtyText = string.Empty;
        private string _errorMessage = string.Empty;
        private string _errorHint = string.Empty;
        private bool _needShowSelfPickupPoint;

        public ObservableRangeCollection<OrderDetailProductItemViewModel> Products { get; } = new ();

        public OrderDetailsViewModel(
            Parameter parameter,
            IOrdersService ordersService,
            IOrderCancellationReasonsService orderCancellationReasonsService,
            IEcomImageLinkProvider ecomImageLinkProvider,
            IUserContext userContext,
            DefaultErrorTranslator defaultErrorTranslator,
            Func<ProductModel, ICollection<IDisposable>, OrderDetailProductItemViewModel> viewModelFactory,
            IInfoMessageService infoMessageService,
            INavigationService navigationService,
            ICancelOrderManager cancelOrderManager,
            Ecom.Cart.Cart cart,
            PaymentUrlHelper paymentUrlHelper)
        {
            _parameter = parameter;
            _ordersService = ordersService;
            _orderCancellationReasonsService = orderCancellationReasonsService;
            _userContext = userContext;
            _ecomImageLinkProvider = ecomImageLinkProvider;
            _defaultErrorTranslator = defaultErrorTranslator;
            _viewModelFactory = viewModelFactory;
            _infoMessageService = infoMessageService;
            _navigationService = navigationService;
            _cancelOrderManager = cancelOrderManager;
            _paymentUrlHelper = paymentUrlHelper;

            _cart = cart;

            // InvariantCulture's NumberFormat is read-only, so the separator can only be changed
            // on a clone.
            _priceFormat = (NumberFormatInfo)_numbersCulture.NumberFormat.Clone();
            _priceFormat.NumberGroupSeparator = " ";
            // Reload requests pushed by ReloadOrder reach LoadOrder only through this pipeline.
            // The subscription ends when CloseDisposable is disposed.
            _reloadOrder
                .PerformDebouncingTask(LoadOrder)
                .Subscribe()
                .AddTo(CloseDisposable);

            PayCommand
                .PerformDebouncingTask(OpenPayment)
                .Subscribe()
                .AddTo(CloseDisposable);
        }

        /// <summary>
        /// Equals on arrays compares references, so a new array with the same content still counts
        /// as a change and raises the notification.
        /// </summary>
        public string[] PickupPointImages
        {
            get => _pickupPointImages;
            private set
            {
                if (Equals(_pickupPointImages, value))
                    return;

                _pickupPointImages = value;
                RaisePropertyChanged(nameof(PickupPointImages));
            }
        }

        /// <summary>
        /// Each getter call wraps the same subject in a new Debounce(300), so every view
        /// subscription gets its own debounced stream.
        /// </summary>
        public IObservable<OrderModel> OnLoadOrderCommand => _orderOnLoad.Debounce(300);

        public IObservable<AskIsPersonArrivedViewModel.Parameter> OpenIsArrivedDialogCommand =>
            _openIsArrivedDriveDialog.Debounce(300);

        public IObservable<IssuingAreaViewModel.Parameter> OpenGetOrderDialog => _openGetOrderDialog.Debounce(300);

        public IObservable<ProductDetailsViewModel.Parameter> NavigateToProductCommand =>
            _navigateToProductDetails.Debounce(300);

        public IObservable<Unit> OnOpenCart => _openCart.Debounce(300);

        public VisualState State
        {
            get => _state;
            private set
            {
                if (_state == value)
                    return;

                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        /// <summary>
        /// The pickup check comes first; otherwise IsDelivery picks between address delivery and
        /// the third text, which covers the remaining methods such as Drive.
        /// </summary>
        public string DeliveryMethodLabel =>
            IsPickupOrder
                ? "Магазин для самовывоза"
                : Order.Delivery.DeliveryMethod.IsDelivery() ? "Доставка по адресу" : "Подъедете в магазин";

        public OrderItemHeaderVm? HeaderViewModel
        {
            get => _headerItem;
            private set
            {
                if (Equals(_headerItem, value))
                    return;

                _headerItem = value;
                RaisePropertyChanged(nameof(HeaderViewModel));
            }
        }

        /// <summary>
        /// IsReadyToReceive is raised as well, because it depends on Status as well as on the
        /// order.
        /// </summary>
        public CustomerStatus Status
        {
            get => _status;
            private set
            {
                if (_status == value)
                    return;

                _status = value;
                RaisePropertyChanged(nameof(IsReadyToReceive));
                RaisePropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// This setter, like the other text setters, compares case-insensitively, so a new value
        /// that differs only in letter case is not stored and the old casing stays on screen.
        /// </summary>
        public string DeliveryAddressText
        {
            get => _deliveryAddressText;
            private set
            {
                if (string.Equals(_deliveryAddressText, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _deliveryAddressText = value;
                RaisePropertyChanged(nameof(DeliveryAddressText));
            }
        }

        public string ShopAddressText
        {
            get => _storeAddressText;
            private set
            {
                if (string.Equals(_storeAddressText, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _storeAddressText = value;
                RaisePropertyChanged(nameof(ShopAddressText));
            }
        }

        public string ShopNameText
        {
            get => _storeNameText;
            private set
            {
                if (string.Equals(_storeNameText, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _storeNameText = value;
                RaisePropertyChanged(nameof(ShopNameText));
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _description = value;
                RaisePropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// _shopImage has no initializer and starts as null; string.Equals accepts null on either
        /// side.
        /// </summary>
        public string ShopImage
        {
            get => _shopImage;
            set
            {
                if (string.Equals(_shopImage, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _shopImage = value;
                RaisePropertyChanged(nameof(ShopImage));
            }
        }

        public string DeliveryDateLabel =>
            IsPickupOrder
                ? "Дата самовывоза"
                : Order.Delivery.DeliveryMethod.IsDelivery() ? "Дата и время доставки" : "Дата получения";

        public string DeliveryDateText
        {
            get => _deliveryDateText;
            private set
            {
                if (string.Equals(_deliveryDateText, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _deliveryDateText = value;
                RaisePropertyChanged(nameof(DeliveryDateText));
            }
        }

        public string PaymentTypeLabel => "Оплата";

        public string PaymentTypeText
        {
            get => _paymentTypeText;
            private set
            {
                if (string.Equals(_paymentTypeText, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _paymentTypeText = value;
                RaisePropertyChanged(nameof(PaymentTypeText));
            }
        }

        public string GeneralLabel => "Итого";

        public string OrdersInfoBlockTitle => "Информация о заказе";

        /// <summary>
        /// Joins shop name and address with a comma, for example "Store, Main St 1".
        /// </summary>
        public string CarPickupAddress => $"{Order.Shop.Name}, {Order.Shop.Address}";

        public string LanmerioDriveBlockTitle => "Информация об Авто";

        public string LanmerioDriveRecipientBlockTitle => "Получатель";

        public string LanmerioDriveMapBlockTitle => "Схема парковки";

        /// <summary>
        /// Falls back to an empty string when the user context has no profile.
        /// </summary>
        public string UserName => _userContext.Profile?.FirstName ?? "";

        /// <summary>
        /// Null-checks Order and Delivery, while IsPickupOrder and StoreHasPickupPoint read
        /// _order.Delivery and _order.Shop directly.
        /// </summary>
        public bool IsLanmerioDriveOrder =>
            Order?.Delivery != null && Order.Delivery.DeliveryMethod == DeliveryMethod.Drive;

        public bool IsPickupOrder => _order.Delivery.DeliveryMethod == DeliveryMethod.BySelf;

        /// <summary>
        /// A null CollectOrder counts as no pickup point.
        /// </summary>
        public bool StoreHasPickupPoint => _order.Shop.CollectOrder ?? false;

        /// <summary>
        /// True for a Drive order, or a self-pickup order whose store collects orders, but only
        /// while Status is ReadyToIssue. A BySelf order at a store with CollectOrder false stays
        /// false in any status.
        /// </summary>
        public bool IsReadyToReceive =>
            (IsLanmerioDriveOrder || (IsPickupOrder && StoreHasPickupPoint))
            && Status == CustomerStatus.ReadyToIssue;

        public string SelfPickupPointTitle => "Выдача интернет-заказов";

        public string WeightLabel => "Вес";

        public string WeightText
        {
            get => _weightText;
            private set
            {
                if (string.Equals(_weightText, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _weightText = value;
                RaisePropertyChanged(nameof(WeightText));
            }
        }

        public string QtyPriceSumLabel
        {
            get => _qtyPriceSumLabel;
            private set
            {
                if (string.Equals(_qtyPriceSumLabel, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _qtyPriceSumLabel = value;
                RaisePropertyChanged(nameof(QtyPriceSumLabel));
            }
        }

        public string QtyPriceSumText
        {
            get => _qtyPriceSumText;
            private set
            {
                if (string.Equals(_qtyPriceSumText, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _qtyPriceSumText = value;
                RaisePropertyChanged(nameof(QtyPriceSumText));
            }
        }

        /// <summary>
        /// Switches the price title for Drive orders; every other method uses the delivery wording.
        /// </summary>
        public string DeliveryPriceTitle => !IsLanmerioDriveOrder ? "Стоимость доставки" : "Стоимость Авто";

        public string DeliveryPriceText
        {
            get => _deliveryPriceText;
            private set
            {
                if (string.Equals(_deliveryPriceText, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _deliveryPriceText = value;
                RaisePropertyChanged(nameof(DeliveryPriceText));
            }
        }

        public bool PointsPaymentVisible
        {
            get => _pointsPaymentVisible;
            private set
            {
                if (_pointsPaymentVisible == value)
                    return;

                _pointsPaymentVisible = value;
                RaisePropertyChanged(nameof(PointsPaymentVisible));
            }
        }

        public string PointsPaymentTitle => "Списание баллов";

        public string PointsPaymentValue
        {
            get => _pointsPaymentValue;
            private set
            {
                if (string.Equals(_pointsPaymentValue, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _pointsPaymentValue = value;
                RaisePropertyChanged(nameof(PointsPaymentValue));
            }
        }

        public string GeneralPriceLabel => "Всего к оплате";

        public string GeneralPriceText
        {
            get => _generalPriceText;
            private set
            {
                if (string.Equals(_generalPriceText, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _generalPriceText = value;
                RaisePropertyChanged(nameof(GeneralPriceText));
            }
        }

        public string RepeatButtonText => "Повторить заказ";

        public string CancelButtonText => "Отменить заказ";

        public bool IsCancelButtonVisible
        {
            get => _isCancelButtonVisible;
            private set
            {
                if (_isCancelButtonVisible == value)
                    return;

                _isCancelButtonVisible = value;
                RaisePropertyChanged(nameof(IsCancelButtonVisible));
            }
        }

        public string PayButtonText => "Оплатить заказ";

        public bool PaymentAvailable
        {
            get => _paymentAvailable;
            private set
            {
                if (_paymentAvailable == value)
                    return;

                _paymentAvailable = value;
                RaisePropertyChanged(nameof(PaymentAvailable));
            }
        }

        public string OrderQtyLabel => "Состав заказа";

        public string OrderQtyText
        {
            get => _orderQtyText;
            private set
            {
                if (string.Equals(_orderQtyText, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _orderQtyText = value;
                RaisePropertyChanged(nameof(OrderQtyText));
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                if (string.Equals(_errorMessage, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public string ErrorHint
        {
            get => _errorHint;
            private set
            {
                if (string.Equals(_errorHint, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                _errorHint = value;
                RaisePropertyChanged(nameof(ErrorHint));
            }
        }

        public string ErrorButtonText => "Повторить";

        public bool NeedShowSelfPickupPoint
        {
            get => _needShowSelfPickupPoint;
            set
            {
                if (_needShowSelfPickupPoint == value)
                    return;

                _needShowSelfPickupPoint = value;
                RaisePropertyChanged(nameof(NeedShowSelfPickupPoint));
            }
        }

        public string ReadyToReceiveButtonText => IsLanmerioDriveOrder ? "Я на месте" : "Забрать заказ";

        /// <summary>
        /// A public mutable field, shown as the snackbar text when RepeatOrderAsync fails.
        /// </summary>
        public string UnsuccessfulRepeatOrder = "Не удалось повторить заказ";

        /// <summary>
        /// Reloads the order every time the screen comes back to the foreground, after the base
        /// resume logic.
        /// </summary>
        public override async Task OnResumed()
        {
            await base.OnResumed();
            await LoadOrder();
        }

        /// <summary>
        /// Sets State to InProgress, fetches the order, then either shows translated error texts or
        /// fills every display property and the product list before setting State to Default.
        /// Because of ConfigureAwait(false), the rest of the method may continue off the UI thread,
        /// which is why the product swap is marshalled to the main thread.
        /// </summary>
        public async Task LoadOrder()
        {
            State = VisualState.InProgress;

            Result<OrderModel, DomainError> result = await _ordersService
                .GetOrderAsync(_parameter.OrderId)
                .ConfigureAwait(false);

            if (result.IsFailure)
            {
                // On failure, Order, the texts and the products keep their previous values. The
                // translator returns a message and hint pair, deconstructed into the two
                // properties.
                State = VisualState.Error;
                (ErrorMessage, ErrorHint) = _defaultErrorTranslator.Translate(result.Error);
                return;
            }

            // Order must be assigned before SetProperties, which reads it throughout; the setter
            // also raises the computed properties.
            Order = result.Value;
            SetProperties();

            // Creates one row per product with the shared CloseDisposable, then reorders the rows
            // with SortProducts.
            var products = Order.Delivery.Products
                .Select(product => _viewModelFactory(product, CloseDisposable))
                .To(SortProducts);
            UpdateProductsInMainThread(products);

            // Emits the loaded order to OnLoadOrderCommand subscribers.
            _orderOnLoad.OnNext(Order);
            // The pay button is offered only while the order reports it awaits payment.
            PaymentAvailable = _order.AwaitingPayment;

            State = VisualState.Default;
        }

        /// <summary>
        /// Opens product details for the tapped row, identified by its product code.
        /// </summary>
        public void OnClick(OrderDetailProductItemViewModel item) =>
            _navigateToProductDetails.OnNext(new ProductDetailsViewModel.Parameter(item.Code));

        /// <summary>
        /// Asks the service to repeat the order. On failure it shows an error snackbar; on success
        /// it refreshes the cart with Update(false). In both cases it then signals the view to open
        /// the cart and returns State to Default.
        /// </summary>
        public async Task RepeatOrder()
        {
            AppAnalytics.AppMetrica.TrackEvent("myordersScreenButtonRepeatOrder");
            State = VisualState.InProgress;
            
            var result = await _ordersService.RepeatOrderAsync(_parameter.OrderId);
            if (result.IsFailure)
            {
                _infoMessageService.ShowSnackbar(UnsuccessfulRepeatOrder, SnackbarImage.Error);
            }
            
            if (result.IsSuccess)
            {
                await _cart.Update(false);
            }

            _openCart.OnNext(Unit.Default);
            State = VisualState.Default;
        }

        /// <summary>
        /// Runs the cancellation dialog flow: confirm, pick a reason, call the service, then report
        /// and reload. It returns early, doing nothing, if the order cannot be cancelled, if the
        /// user declines, or if the reason dialog returns null.
        /// </summary>
        public async Task CancelOrder()
        {
            if (!_order.IsCancellationPossible)
                return;

            AppAnalytics.AppMetrica.TrackEvent("myordersScreenButtonCancelOrder");

            // Starts loading the cancellation reasons while the confirmation dialog is open. If
            // the user declines, the task's result is simply never read.
            var reasonsPrefetchTask = Task.Run(async () => await _orderCancellationReasonsService.GetOrderCancellationReasonsAsync());

            var userAnsweredYes = await _cancelOrderManager.AskDoYouWantToCancelOrder() == AgreeState.Yes;
            if (!userAnsweredYes)
                return;

            State = VisualState.InProgress;

            // Keeps the progress state up for at least 500 ms, and until the reasons have arrived.
            await Task.WhenAll(Task.Delay(500), reasonsPrefetchTask);

            // The task has already finished at this point, so awaiting it only unwraps its result.
            var orderCancellationReasonsResult = await reasonsPrefetchTask;

            State = VisualState.Default;
            if (orderCancellationReasonsResult.IsFailure)
            {
                await showOrderCannotBeCanceled();
                return;
            }

            var userResponse = await _cancelOrderManager
                .AskForOrderCancellationReason(orderCancellationReasonsResult.Value);

            // A null response means the reason dialog closed without a choice.
            if (userResponse == null)
                return;

            State = VisualState.InProgress;
            var result = await Task.Run(async () =>
                await _ordersService.CancelOrderAsync(
                    _order.Id,
                    userResponse.CancellationReason.Id,
                    userResponse.Commentary)
            );
            State = VisualState.Default;

            if (result.IsFailure)
            {
                // Shows the cannot-cancel dialog and reloads the order at the same time, so the
                // screen reflects the order's current state.
                await Task.WhenAll(showOrderCannotBeCanceled(), LoadOrder());
                return;
            }

            // The snackbar mentions a refund only when the service reports GotRefund; the reload
            // then updates status and buttons.
            showSuccessNotification(result.Value.GotRefund);
            await LoadOrder();

            // Builds a message with the order number, for example "Заказ №123 отменен", and adds a
            // second line about the refund when moneyBack is true.
            void showSuccessNotification(bool moneyBack)
            {
                var message = new StringBuilder();
                message.Append($"Заказ №{_order.Number} отменен");
                if (moneyBack)
                {
                    message.AppendLine();
                    message.Append("Деньги уже возвращены на вашу карту");
                }

                _infoMessageService.ShowSnackbar(message.ToString(), SnackbarImage.Success, 5);
            }

            // If the user agrees in the dialog, starts a call to support through the navigation
            // service.
            async Task showOrderCannotBeCanceled()
            {
                if (await _cancelOrderManager.ShowOrderCannotBeCanceled() == AgreeState.Yes)
                    _navigationService.CallToLanmerioSupport();
            }
        }

        /// <summary>
        /// BeginInvokeOnMainThread queues the swap and returns at once, so LoadOrder may set State
        /// to Default before Products holds the new rows.
        /// </summary>
        private void UpdateProductsInMainThread(IEnumerable<OrderDetailProductItemViewModel> orderDetailProductItemViewModels)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Products.Clear();
                Products.AddRange(orderDetailProductItemViewModels);
            });
        }

        /// <summary>
        /// Orders rows as chains: after each row comes the remaining row whose ItemId equals its
        /// DestItemId, or else the first remaining row in the original order. Example: A(ItemId 1,
        /// Dest 3), B(ItemId 2), C(ItemId 3, Dest 2) gives A, C, B. Each pass removes one row, so
        /// the loop ends after n passes; an empty source returns an empty list.
        /// </summary>
        private IEnumerable<OrderDetailProductItemViewModel> SortProducts(
            IEnumerable<OrderDetailProductItemViewModel> source)
        {
            var resultList = new List<OrderDetailProductItemViewModel>();
            var sourceList = source.ToList();
            OrderDetailProductItemViewModel? currentElement = sourceList.FirstOrDefault();
            while (currentElement != null)
            {
                resultList.Add(currentElement);
                sourceList.Remove(currentElement);
                // The right-hand side runs before the assignment, so the lambda still sees the row
                // just added.
                currentElement = sourceList.Find(product => product.ItemId == currentElement.DestItemId)
                                 ?? sourceList.FirstOrDefault();
            }

            return resultList;
        }

        /// <summary>
        /// Copies the current Order into the bound text and flag properties. Every setter ignores
        /// an unchanged value, so a reload raises only what differs.
        /// </summary>
        private void SetProperties()
        {
            HeaderViewModel = new OrderItemHeaderVm(Order, false);
            DeliveryAddressText = Order.Delivery.Address;
            ShopAddressText = Order.Shop.Address;
            ShopNameText = Order.Shop.Name;
            // Without self-pickup point info, ShopImage, Description, PickupPointImages and
            // NeedShowSelfPickupPoint keep their previous values.
            if (Order.SelfPickupPointInfo != null)
            {
                // The image id is converted to a nullable long before building the link.
                ShopImage = _ecomImageLinkProvider
                    .BuildLink(Order.SelfPickupPointInfo.ImageId?.To(id => (long?)id));
                Description = Order.SelfPickupPointInfo.Description;

                PickupPointImages = Order.Shop.PickupPhotoUrls.ToArray();

                // The pickup block is shown only for BySelf orders with some content: a non-empty
                // image link, a non-empty description, or a non-empty photo list with no blank
                // entry. The status must also be ReadyToIssue or InProcessBuild.
                NeedShowSelfPickupPoint = Order.Delivery.DeliveryMethod == DeliveryMethod.BySelf &&
                                           (!string.IsNullOrEmpty(ShopImage) ||
                                            !string.IsNullOrEmpty(Description) ||
                                            (PickupPointImages.Length != 0 && PickupPointImages.All(x => !string.IsNullOrWhiteSpace(x)))) &&
                                           (Order.Status == CustomerStatus.ReadyToIssue || Order.Status == CustomerStatus.InProcessBuild);
            }

            // Joins the long date and the time range, for example "date, с 10:00 до 14:00". An
            // empty time leaves a trailing ", ".
            DeliveryDateText =
                $"{Order.Delivery.DeliveryDate.ToLongDateWithFullMonth()}, {ParseDeliveryTime(Order.Delivery.DeliveryTime)}";
            PaymentTypeText = Order.PaymentMethod.ConvertToString();
            // Sums the weight of each product and formats it with two decimals in invariant
            // culture, so 1.5 becomes "1.50 кг".
            var generalWeight = Order.Delivery.Products.Sum(c => c.CalculateWeight());
            WeightText = $"{generalWeight.ToString("0.00", _numbersCulture)} кг";
            QtyPriceSumLabel = $"Товары ({Order.Delivery.Products.Count}) на сумму";
            // Uses ProductsOnlyPrice when it is set; otherwise Price minus DeliveryPrice. Example:
            // 1500 and 200 give 1300, shown as "1 300.00 ₽".
            QtyPriceSumText = $"{(Order.ProductsOnlyPrice ?? (Order.Price - Order.DeliveryPrice))
                .ToString("#,0.00", _priceFormat)} ₽";
            // A zero delivery price shows the free-delivery text instead of an amount.
            DeliveryPriceText = Order.DeliveryPrice == decimal.Zero
                ? "Бесплатно"
                : $"{Order.DeliveryPrice.ToString("#,0.00", _priceFormat)} ₽";

            // The points row is visible only when points were used; 150 points shows as "-150".
            PointsPaymentVisible = Order.UsedPoints != 0L;
            PointsPaymentValue = $"-{Order.UsedPoints}";
            GeneralPriceText = $"{Order.Price.ToString("#,0.00", _priceFormat)} ₽";
            OrderQtyText = Order.Delivery.Products.Count.ToString();

            // Setting Status also refreshes IsReadyToReceive through its setter.
            Status = Order.Status;
            IsCancelButtonVisible = _order.IsCancellationPossible;
        }

        /// <summary>
        /// Turns "10:00 - 14:00" into "с 10:00 до 14:00" by splitting on '-' and trimming both
        /// parts. Any other part count returns the input unchanged: "10:00" gives one part and
        /// "9-12-15" gives three. Because empty entries are dropped, "-14:00" is also returned as
        /// is.
        /// </summary>
        private string ParseDeliveryTime(string deliveryTime)
        {
            if (string.IsNullOrEmpty(deliveryTime))
                return string.Empty;

            string[] deliveryTimes = deliveryTime.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            return deliveryTimes.Length != 2
                ? deliveryTime
                : $"с {deliveryTimes[0]?.Trim()} до {deliveryTimes[1]?.Trim()}";
        }

        /// <summary>
        /// Routes through the _reloadOrder pipeline set up in the constructor instead of calling
        /// LoadOrder directly.
        /// </summary>
        public void ReloadOrder() => _reloadOrder.OnNext(Unit.Default);

        /// <summary>
        /// DeliveryMethod holds one value, so at most one of the two dialogs is signalled. The
        /// arrival dialog uses the id from the screen parameter; the pickup dialog gets the order
        /// id and the shop's name, address, pickup description and photos.
        /// </summary>
        public void TapOnReadyButton()
        {
            if (IsLanmerioDriveOrder)
                _openIsArrivedDriveDialog.OnNext(new AskIsPersonArrivedViewModel.Parameter(_parameter.OrderId));

            if (IsPickupOrder)
                _openGetOrderDialog.OnNext(new IssuingAreaViewModel.Parameter(
                    new[] { Order.Id },
                    Order.Shop.Name,
                    Order.Shop.Address,
                    Order.Shop.PickupDescription,
                    Order.Shop.PickupPhotoUrls.ToArray()));
        }

        /// <summary>
        /// Fetches the order again before paying, so a stale screen cannot open checkout. If the
        /// fetch fails, the order no longer awaits payment, or the URL is blank, it shows the
        /// payment-expired snackbar and reloads; LoadOrder then resets State. Otherwise it opens
        /// checkout through OpenPaymentCommand.
        /// </summary>
        private async Task OpenPayment()
        {
            AppAnalytics.AppMetrica.TrackEvent("myordersScreenButtonReturnToPayment");
            State = VisualState.InProgress;
            var data = await _ordersService.GetOrderAsync(_order.Id);
            if (data.IsFailure || !data.Value.AwaitingPayment || string.IsNullOrWhiteSpace(data.Value.PaymentUrl))
            {
                _infoMessageService.ShowSnackbar("Срок оплаты истек", SnackbarImage.Error, 5);
                await LoadOrder();
                return;
            }
            State = VisualState.Default;
            OpenPaymentCommand.Trigger(_paymentUrlHelper.GetParameter(data.Value.PaymentUrl, _order.Id.ToString()));
        }

        /// <summary>
        /// The navigation argument for this screen; LoadOrder, RepeatOrder and the arrival dialog
        /// read OrderId from it.
        /// </summary>
        public class Parameter
        {
            public Parameter(int orderId) => OrderId = orderId;

            public int OrderId { get; }
        }

        /// <summary>
        /// The last three members are aliases that share the first three values, so State ==
        /// ProgressState is true whenever State is InProgress.
        /// </summary>
        public enum VisualState
        {
            InProgress,
            Default,
            Error,
            ProgressState = InProgress,
            DataState = Default,
            ErrorState = Error
        }
    }
}
