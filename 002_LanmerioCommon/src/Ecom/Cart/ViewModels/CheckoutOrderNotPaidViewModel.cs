/*
 * Loads the unpaid orders named by the parameter when the screen starts, fills the summary texts,
 * and leaves through three subject-backed observables or OpenPaymentCommand. Start runs
 * LoadOrders, which fetches every id in parallel and keeps only successful results in _orders;
 * ReturnToPayment and CancelOrders both act on that list. CancelOrders asks for a reason, cancels
 * all loaded orders together, and reloads them if any cancellation fails. State is Loading during
 * loads and cancellation requests and Content otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Orders.Extensions;
using Lanmerio.Common.Profile.Orders.Models;
using Lanmerio.Common.Profile.Orders.Services;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.Ecom.Cart.ViewModels;

/// <summary>
/// Shown when the payment of placed orders failed or was left: the orders exist but are unpaid.
/// The user pays again, cancels the orders, or leaves for the order list to pay later.
/// </summary>
public class CheckoutOrderNotPaidViewModel : ScreenViewModel
{
    /// <summary>
    /// Loading is the initial state and is shown again while cancellations run.
    /// </summary>
    public enum VisualState
    {
        Content,
        Loading
    }

    /// <summary>
    /// The ids of the orders to show; params lets a caller pass one id or several.
    /// </summary>
    public class Parameter
    {
        public Parameter(params string[] orderIds)
        {
            OrderIds = orderIds;
        }

        public string[] OrderIds { get; }
    }

    private readonly Parameter _parameter;
    private readonly IOrdersService _ordersService;
    private readonly IOrderCancellationReasonsService _orderCancellationReasonsService;
    private readonly ICancelOrderManager _cancelOrderManager;
    private readonly PaymentUrlHelper _paymentUrlHelper;
    /// <summary>
    /// Exits of the screen, exposed only as IObservable so subscribers cannot push into them.
    /// </summary>
    private readonly Subject<Unit> _returnToCheckout = new();
    private readonly Subject<Unit> _returnToCart = new();
    private readonly Subject<Unit> _openOrders = new();
    /// <summary>
    /// Replaced on each load; empty until LoadOrders finishes, so ReturnToPayment and CancelOrders
    /// do nothing useful before that.
    /// </summary>
    private List<OrderModel> _orders = new();
    /// <summary>
    /// Starts at Loading so progress shows before Start runs LoadOrders.
    /// </summary>
    private VisualState _state = VisualState.Loading;
    /// <summary>
    /// Shown until LoadOrders sets the title for one or several orders.
    /// </summary>
    private string _titleText = "Заказ не оплачен";
    private bool _cancelOrderAvailable;
    private string _orderPriceText = string.Empty;
    private string _receiveMethodTitle = string.Empty;
    private string _receiveMethodText = string.Empty;
    private string _receiveTimeTitle = string.Empty;
    private string _receiveTimeText = string.Empty;

    public CheckoutOrderNotPaidViewModel(
        Parameter parameter,
        IOrdersService ordersService,
        IOrderCancellationReasonsService orderCancellationReasonsService,
        ICancelOrderManager cancelOrderManager,
        PaymentUrlHelper paymentUrlHelper)
    {
        _parameter = parameter;
        _ordersService = ordersService;
        _orderCancellationReasonsService = orderCancellationReasonsService;
        _cancelOrderManager = cancelOrderManager;
        _paymentUrlHelper = paymentUrlHelper;

        // Leaving the screen, by the back button or the close button, goes to the order list,
        // where unpaid orders can still be paid.
        CloseCommand.Subscribe(_ => _openOrders.OnNext(Unit.Default)).AddTo(CloseDisposable);
        CloseButtonClickCommand.Subscribe(_ => _openOrders.OnNext(Unit.Default)).AddTo(CloseDisposable);
        ReturnToPaymentCommand.Subscribe(_ => ReturnToPayment()).AddTo(CloseDisposable);
        // SafeFireAndForget starts the async cancellation without the command subscription
        // awaiting it.
        CancelOrderCommand.Subscribe(_ => CancelOrders().SafeFireAndForget()).AddTo(CloseDisposable);
    }

    public override bool TabBarVisible => false;

    public UICommand CloseCommand { get; } = new();

    public UICommand CloseButtonClickCommand { get; } = new();

    public UICommand ReturnToPaymentCommand { get; } = new();

    public UICommand CancelOrderCommand { get; } = new();

    public UICommand<CheckoutWebViewModel.Parameter> OpenPaymentCommand { get; } = new();

    public IObservable<Unit> ReturnToCheckoutCommand => _returnToCheckout;

    public IObservable<Unit> ReturnToCartCommand => _returnToCart;

    public IObservable<Unit> OpenOrdersCommand => _openOrders;

    public string ReturnToPaymentText => "Вернуться к оплате";

    public string CancelOrderText => "Отменить заказ";

    public string OrderPriceTitle => "Сумма заказа";

    public string InfoText => "Заказ будет отменён, если его не оплатить в течение 15 минут";

    /// <summary>
    /// Every property setter here raises PropertyChanged only when the value really changes;
    /// strings compare ordinally.
    /// </summary>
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

    public string TitleText
    {
        get => _titleText;
        private set
        {
            if (string.Equals(_titleText, value, StringComparison.Ordinal))
                return;
            _titleText = value;
            RaisePropertyChanged(nameof(TitleText));
        }
    }

    public bool CancelOrderAvailable
    {
        get => _cancelOrderAvailable;
        private set
        {
            if (_cancelOrderAvailable == value)
                return;
            _cancelOrderAvailable = value;
            RaisePropertyChanged(nameof(CancelOrderAvailable));
        }
    }

    public string OrderPriceText
    {
        get => _orderPriceText;
        private set
        {
            if (string.Equals(_orderPriceText, value, StringComparison.Ordinal))
                return;
            _orderPriceText = value;
            RaisePropertyChanged(nameof(OrderPriceText));
        }
    }

    public string ReceiveMethodTitle
    {
        get => _receiveMethodTitle;
        private set
        {
            if (string.Equals(_receiveMethodTitle, value, StringComparison.Ordinal))
                return;
            _receiveMethodTitle = value;
            RaisePropertyChanged(nameof(ReceiveMethodTitle));
        }
    }

    public string ReceiveMethodText
    {
        get => _receiveMethodText;
        private set
        {
            if (string.Equals(_receiveMethodText, value, StringComparison.Ordinal))
                return;
            _receiveMethodText = value;
            RaisePropertyChanged(nameof(ReceiveMethodText));
        }
    }

    public string ReceiveTimeTitle
    {
        get => _receiveTimeTitle;
        private set
        {
            if (string.Equals(_receiveTimeTitle, value, StringComparison.Ordinal))
                return;
            _receiveTimeTitle = value;
            RaisePropertyChanged(nameof(ReceiveTimeTitle));
        }
    }

    public string ReceiveTimeText
    {
        get => _receiveTimeText;
        private set
        {
            if (string.Equals(_receiveTimeText, value, StringComparison.Ordinal))
                return;
            _receiveTimeText = value;
            RaisePropertyChanged(nameof(ReceiveTimeText));
        }
    }

    /// <summary>
    /// Orders load only after base.Start completes.
    /// </summary>
    public override async Task Start()
    {
        await base.Start();
        await LoadOrders();
    }

    private async Task LoadOrders()
    {
        State = VisualState.Loading;

        // All orders are requested at once and Task.WhenAll waits for every one. Failed results
        // are dropped without notice: with ids [A, B] where B fails, only A is shown, paid or
        // cancelled.
        var results = await Task.WhenAll(_parameter.OrderIds.Select(id => _ordersService.GetOrderAsync(id)));
        _orders = results.Where(r => r.IsSuccess).Select(r => r.Value).ToList();

        // Without any order there is nothing to pay or cancel, so the user goes back to checkout.
        if (_orders.Count == 0)
        {
            // On this path State stays at Loading.
            _returnToCheckout.OnNext(Unit.Default);
            return;
        }

        // The first order alone supplies the receive method, address and time; other orders'
        // delivery details are not shown.
        var order = _orders.First();
        // One order with number 123 gives "Заказ №123 не оплачен"; two or more give the plural
        // title.
        TitleText = _orders.Count == 1
            ? $"Заказ №{order.Number} не оплачен"
            : "Заказы не оплачены";
        // Sum over all loaded orders, e.g. 500 and 249.9 give 749.90 with culture-dependent
        // separators.
        OrderPriceText = $"{_orders.Sum(o => o.Price):N2} ₽";
        // Cancelling is offered only if every order allows it, because CancelOrders cancels them
        // all together.
        CancelOrderAvailable = _orders.All(o => o.IsCancellationPossible);

        // A null Delivery counts as pickup: the shop's address is shown and the time text stays
        // empty.
        var isDelivery = order.Delivery != null && OrderEnumExtensions.IsDelivery(order.Delivery.DeliveryMethod);
        ReceiveMethodTitle = isDelivery ? "Доставка по адресу" : "Магазин для самовывоза";
        ReceiveMethodText = (isDelivery ? order.Delivery?.Address : order.Shop?.Address) ?? string.Empty;
        ReceiveTimeTitle = isDelivery ? "Дата и время доставки" : "Дата получения";
        ReceiveTimeText = order.Delivery == null
            ? string.Empty
            : $"{DateTimeExtensions.ToLongDateWithFullMonth(order.Delivery.DeliveryDate)}, {order.Delivery.DeliveryTime}";

        State = VisualState.Content;
    }

    private void ReturnToPayment()
    {
        // Takes the first non-empty payment link in _orders order; the helper gets it together
        // with every requested id, including ids whose load failed.
        var paymentUrl = _orders.Select(o => o.PaymentUrl).FirstOrDefault(url => !string.IsNullOrEmpty(url));

        // Without a payment link the checkout is opened again, where the payment starts anew.
        if (paymentUrl == null)
        {
            _returnToCheckout.OnNext(Unit.Default);
            return;
        }

        OpenPaymentCommand.Trigger(_paymentUrlHelper.GetParameter(paymentUrl, _parameter.OrderIds));
    }

    private async Task CancelOrders()
    {
        // Reasons are fetched first; if that fails the user sees the cannot-be-cancelled message
        // and nothing is cancelled.
        var reasonsResult = await _orderCancellationReasonsService.GetOrderCancellationReasonsAsync();
        if (reasonsResult.IsFailure)
        {
            await _cancelOrderManager.ShowOrderCannotBeCanceled();
            return;
        }

        var userResponse = await _cancelOrderManager.AskForOrderCancellationReason(reasonsResult.Value);

        // A null response means the reason dialog was dismissed; the orders are left as they are.
        if (userResponse == null)
            return;

        State = VisualState.Loading;
        // Every loaded order is cancelled with the same reason and comment, in parallel.
        var results = await Task.WhenAll(_orders.Select(o =>
            _ordersService.CancelOrderAsync(o.Id, userResponse.CancellationReason.Id, userResponse.Commentary)));
        State = VisualState.Content;

        // If any cancellation fails, the orders are loaded again to refresh the texts and
        // CancelOrderAvailable; if none load, LoadOrders sends the user back to checkout.
        if (results.Any(r => r.IsFailure))
        {
            await _cancelOrderManager.ShowOrderCannotBeCanceled();
            await LoadOrders();
            return;
        }

        // The cart was emptied by the order; the user goes back to it.
        _returnToCart.OnNext(Unit.Default);
    }
}
