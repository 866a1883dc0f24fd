/*
 * Runs the "my orders" screen: it loads orders page by page from the orders service, turns each
 * into an item view model through the injected factory, and publishes them as groups in Orders.
 * First-page reloads on resume, pull-to-refresh and expired payment all reset the list, and resume
 * and refresh go through a TaskQueue; later pages arrive through the _loadMore subject and
 * PerformDebouncingTask. Ready-to-issue self-pickup orders that share a store, delivery day and
 * time collapse into one group via PickupPointOrdersChecker. Navigation goes out through subjects
 * exposed with Debounce(300), and paying re-fetches the order before opening its payment URL.
 */
using System.Globalization;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.Profile.Orders.Models;
using Lanmerio.Common.Profile.Orders.Services;
using AsyncAwaitBestPractices;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.Profile.Orders;

[RequiresAuthorization]
public class OrdersViewModel : ScreenViewModel
{
    /// <summary>
    /// Page size for every GetOrdersAsync call, so each page requests 10 orders.
    /// </summary>
    private const int ItemCountPerPage = 10;
    
    /// <summary>
    /// InvariantCulture's NumberFormat is read-only, so it is cloned to allow the constructor to
    /// set a space group separator; with "#,0" the value 12345 prints as "12 345".
    /// </summary>
    private readonly NumberFormatInfo _priceFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
    
    private readonly IOrdersService _ordersService;
    private readonly IEcomImageLinkProvider _ecomImageLinkProvider;
    private readonly ILogService _logService;
    private readonly IEcomContext _ecomContext;
    private readonly PickupPointOrdersChecker _pickupPointOrdersChecker;
    private readonly DefaultErrorTranslator _defaultErrorTranslator;
    /// <summary>
    /// Builds one card item from an order model, a show-date-header flag and the screen's
    /// CloseDisposable collection.
    /// </summary>
    private readonly Func<OrderListModel, bool, ICollection<IDisposable>, OrderItemViewModel> _viewModelFactory;
    private readonly IInfoMessageService _infoMessageService;
    private readonly PaymentUrlHelper _paymentUrlHelper;

    /// <summary>
    /// Next-page requests from LoadNextPage; the constructor routes them through
    /// PerformDebouncingTask into LoadNextPageCommand.
    /// </summary>
    private readonly Subject<Unit> _loadMore = new();
    private readonly Subject<OrderDetailsViewModel.Parameter> _navigateNext = new();
    private readonly Subject<Unit> _navigateCatalogNext = new();
    private readonly Subject<IssuingAreaViewModel.Parameter> _navigateToIssuingZonePopup = new();
    /// <summary>
    /// One-based page number: LoadFirstPageOrders resets it to 1, and LoadNextPageCommand
    /// increments it and rolls it back on failure.
    /// </summary>
    private int _page = 1;

    /// <summary>
    /// Serialises first-page loads started by LoadFirstPageOrdersQueued.
    /// </summary>
    private TaskQueue _ordersQueue = new();
    private string _errorMessage = string.Empty;
    private string _errorHint = string.Empty;
    private bool _isRefreshing;
    public enum VisualState
    {
        InProgress,
        Default,
        Empty,
        Error,
        /// <summary>
        /// Loading and Blank are aliases with the same values as InProgress and Empty, so a State
        /// check using either name matches.
        /// </summary>
        Loading = InProgress,
        Blank = Empty
    }

    /// <summary>
    /// Each inner list is one card: either a single order or several grouped pickup orders.
    /// </summary>
    public ObservableRangeCollection<List<OrderItemViewModel>> Orders { get; } = new();
    private VisualState _state = VisualState.Default;
    public UICommand<List<OrderItemViewModel>> PayCommand { get; } = new();
    public UICommand<CheckoutWebViewModel.Parameter> OpenPaymentCommand { get; } = new();

    public OrdersViewModel(
        IOrdersService ordersService,
        IEcomImageLinkProvider ecomImageLinkProvider,
        ILogService logService,
        IEcomContext ecomContext,
        PickupPointOrdersChecker pickupPointOrdersChecker,
        DefaultErrorTranslator defaultErrorTranslator,
        Func<OrderListModel, bool, ICollection<IDisposable>, OrderItemViewModel> viewModelFactory,
        IInfoMessageService infoMessageService,
        PaymentUrlHelper paymentUrlHelper
        )
    {
        _ordersService = ordersService;
        _ecomImageLinkProvider = ecomImageLinkProvider;
        _logService = logService;
        _ecomContext = ecomContext;
        _defaultErrorTranslator = defaultErrorTranslator;
        _viewModelFactory = viewModelFactory;
        _pickupPointOrdersChecker = pickupPointOrdersChecker;
        _infoMessageService = infoMessageService;
        _paymentUrlHelper = paymentUrlHelper;
        _priceFormat.NumberGroupSeparator = " ";

        // Both subscriptions are added to CloseDisposable, so they are disposed along with the
        // screen's other disposables.
        _loadMore
            .PerformDebouncingTask(_ => LoadNextPageCommand())
            .Subscribe()
            .AddTo(CloseDisposable);
        
        PayCommand
            .PerformDebouncingTask(OpenPayment)
            .Subscribe()
            .AddTo(CloseDisposable);
    }

    public string Title => "Мои заказы";

    public string ErrorMessage
    {
        get => _errorMessage;
        private set
        {
            // Ordinal comparison skips change notifications when the text is unchanged; the
            // setters below follow the same pattern.
            if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
            {
                return;
            }

            _errorMessage = value;
            RaisePropertyChanged();
        }
    }

    public string ErrorHint
    {
        get => _errorHint;
        private set
        {
            if (string.Equals(_errorHint, value, StringComparison.Ordinal))
            {
                return;
            }

            _errorHint = value;
            RaisePropertyChanged();
        }
    }

    public string ErrorButtonText => "Повторить";

    public string EmptyPageButtonText => "Перейти в каталог";

    public string EmptyTitleText => "Вы еще не оформляли заказы";

    public string EmptyHintText => "Воспользуйтесь каталогом,\n чтобы начать покупки";

    /// <summary>
    /// Formats the store's minimum cost for the current receiving method with the space separator,
    /// e.g. 1500 gives "Осталось добавить товаров на 1 500 ₽".
    /// </summary>
    public string EmptyMinPriceOrderText =>
        "Осталось добавить товаров на " + _ecomContext.ActiveStore.MinCosts.GetMinCost(_ecomContext.ReceivingMethod, false).ToString("#,0", _priceFormat) + " ₽";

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
            RaisePropertyChanged();
        }
    }

    public bool IsRefreshing
    {
        get => _isRefreshing;
        private set
        {
            if (_isRefreshing == value)
            {
                return;
            }

            _isRefreshing = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Each getter call wraps the same subject in a new Debounce(300), so subscribers see a burst
    /// of taps as one request.
    /// </summary>
    public IObservable<OrderDetailsViewModel.Parameter> NavigateNextCommand => _navigateNext.Debounce(300);
    public IObservable<Unit> NavigateCatalogCommand => _navigateCatalogNext.Debounce(300);
    public IObservable<IssuingAreaViewModel.Parameter> NavigateToIssuingZonePopup => _navigateToIssuingZonePopup.Debounce(300);

    public override async Task OnResumed()
    {
        await base.OnResumed();
        _logService.LogInfo(nameof(OrdersViewModel), "Открыта страница 'Мои заказы'", LogType.UserAction, SystemType.MobileApp);
        AppAnalytics.Firebase.Screen("auth_my_orders");
        // Every resume reloads the first page with the full-screen throbber, replacing whatever
        // was shown.
        LoadFirstPageOrdersQueued();
    }

    public void NavigateToDetails(OrderItemViewModel itemViewModel)
    {
        _logService.LogInfo("OrderViewModel", "Запрошен переход на экран заказа", LogType.UserAction, SystemType.MobileApp);
        _navigateNext.OnNext(new OrderDetailsViewModel.Parameter(itemViewModel.OrderId));
    }

    public void NavigateToCatalog()
    {
        _logService.LogInfo("OrderViewModel", "Запрошен переход на экран каталога", LogType.UserAction, SystemType.MobileApp);
        _navigateCatalogNext.OnNext(Unit.Default);
    }

    public void LoadNextPage()
    {
        _loadMore.OnNext(Unit.Default);
    }

    /// <summary>
    /// IsRefreshing clears after a fixed 1000 ms delay rather than when loading finishes, because
    /// the queued load is not awaited here.
    /// </summary>
    public async Task RefreshOrders()
    {
        IsRefreshing = true;
        LoadFirstPageOrdersQueued(false);
        await Task.Delay(1000);
        IsRefreshing = false;
    }

    public void LoadFirstPageOrdersQueued(bool fullscreenThrobber = true)
    {
        // The caller does not wait; SafeFireAndForget runs the queued task without awaiting it.
        _ordersQueue.Enqueue(() => LoadFirstPageOrders(fullscreenThrobber)).SafeFireAndForget();
    }

    public void OnGetOrderClick(List<OrderItemViewModel> orders)
    {
        _navigateToIssuingZonePopup.OnNext(new IssuingAreaViewModel.Parameter(orders));
    }

    /// <summary>
    /// Page and list are reset before the request, so on failure the list stays empty under the
    /// Error state. With fullscreenThrobber false (pull-to-refresh), State keeps its previous value
    /// until the result sets it.
    /// </summary>
    private async Task LoadFirstPageOrders(bool fullscreenThrobber = true)
    {
        _page = 1;
        Orders.Clear();

        if (fullscreenThrobber)
        {
            State = VisualState.InProgress;
        }

        var ordersRes = await _ordersService.GetOrdersAsync(_page, ItemCountPerPage);
        if (ordersRes.IsFailure)
        {
            State = VisualState.Error;

            var errorTexts = _defaultErrorTranslator.Translate(ordersRes.Error);
            ErrorMessage = errorTexts.Title;
            ErrorHint = errorTexts.Description;
        }
        else
        {
            // An empty first page shows the Empty state and adds nothing.
            if (!ordersRes.Value.Any())
            {
                State = VisualState.Empty;

                return;
            }

            // Holds the last order that produced a card, so date headers compare consecutive cards
            // only.
            OrderListModel? previousOrder = null;
            foreach (var curOrder in ordersRes.Value)
            {
                // Orders already placed inside an earlier group are skipped. For example, with
                // pickup orders A, B and C for the same store, day and time, A produces the group
                // [A, B, C], and B and C are then skipped.
                if (!_pickupPointOrdersChecker.OrderAlreadyAdded(Orders.ToList(), curOrder)) // Если текущий заказ не был уже добавлен в листе (уже был добавлен в результате объединения нескольких заказов)
                {
                    var showDateHeader = ShowDateHeader(previousOrder, curOrder);
                    if (_pickupPointOrdersChecker.NeedToGroupOrdersByPickupPointAndStatus(curOrder, ordersRes.Value)) // То мы соединяем все заказы на пункт выдачи с определенной датой и определенного статуса (например, трижды один и тот же адрес: 15.11., 15.11., 15.11). Вместо этого кейса, будет только 1 заказ с объединением id всех трех.
                    {
                        // The group is taken from the whole page, including orders before
                        // curOrder, and every item in it shares curOrder's header flag.
                        var orders = ordersRes.Value
                            .Where(x => _pickupPointOrdersChecker.IsReadyToIssueDeliveredBySelfOrderInThisStore(curOrder, x))
                            .Select(x => _viewModelFactory(x, showDateHeader, CloseDisposable))
                            .ToList();
                    
                        Orders.Add(orders);
                    }
                    else // просто обычный заказ, который не подлежит никакому слипанию
                    {
                        var orderViewModel = _viewModelFactory(curOrder, showDateHeader, CloseDisposable);
                    
                        Orders.Add(new List<OrderItemViewModel>() { orderViewModel } );
                    }

                    previousOrder = curOrder;
                }
            }

            State = VisualState.Default;
        }
    }
    
    /// <summary>
    /// Returns true only when the month differs from the previous card, so the first card never
    /// gets a header. Only Month is compared: created 30 March then 2 April gives true, but March
    /// of two different years gives false.
    /// </summary>
    private bool ShowDateHeader(OrderListModel? previousOrder, OrderListModel currentOrder)
    {
        if (previousOrder == null) 
        {
            return false;
        }

        var showMonth = previousOrder.CreatedAt.Month != currentOrder.CreatedAt.Month;
        return showMonth;
    }
    
    /// <summary>
    /// The page number is incremented before the request and decremented on failure, so the next
    /// attempt asks for the same page. Nothing is cleared and State is not changed here.
    /// previousOrder restarts at null on each page, so the first card of every appended page has no
    /// date header.
    /// </summary>
    private async Task LoadNextPageCommand()
    {
        ++_page;
        var ordersRes = await _ordersService.GetOrdersAsync(_page, ItemCountPerPage);
        if (ordersRes.IsFailure)
        {
            --_page;
        }
        else
        {
            OrderListModel? previousOrder = null;
            foreach (var curOrder in ordersRes.Value)
            {
                // The check runs against every card already shown, so orders grouped on earlier
                // pages are skipped. Grouping itself only looks within this page.
                if (!_pickupPointOrdersChecker.OrderAlreadyAdded(Orders.ToList(), curOrder)) // Если текущий заказ не был уже добавлен в листе (уже был добавлен в результате объединения нескольких заказов)
                {
                    var showDateHeader = ShowDateHeader(previousOrder, curOrder);
                    if (_pickupPointOrdersChecker.NeedToGroupOrdersByPickupPointAndStatus(curOrder, ordersRes.Value)) // То мы соединяем все заказы на пункт выдачи с определенной датой и определенного статуса (например, трижды один и тот же адрес: 15.11., 15.11., 15.11). Вместо этого кейса, будет только 1 заказ с объединением id всех трех.
                    {
                        var orders = ordersRes.Value
                            .Where(x => _pickupPointOrdersChecker.IsReadyToIssueDeliveredBySelfOrderInThisStore(curOrder, x))
                            .Select(x => _viewModelFactory(x, showDateHeader, CloseDisposable))
                            .ToList();
                    
                        Orders.Add(orders);
                    }
                    else // просто обычный заказ, который не подлежит никакому слипанию
                    {
                        var orderViewModel = _viewModelFactory(curOrder, showDateHeader, CloseDisposable);
                    
                        Orders.Add(new List<OrderItemViewModel> { orderViewModel } );
                    }

                    previousOrder = curOrder;
                }
            }
        }
    }
    /// <summary>
    /// Pays for a card: the first item awaiting payment is taken, and a null or unmatched group
    /// only shows an error snackbar.
    /// </summary>
    private async Task OpenPayment(List<OrderItemViewModel> orders)
    {
        AppAnalytics.AppMetrica.TrackEvent("myordersScreenButtonReturnToPayment");

        var order = orders?.FirstOrDefault(o => o.AwaitingPayment);
        if (order == null)
        {
            _infoMessageService.ShowSnackbar("Произошла неизвестная ошибка", SnackbarImage.Error);
            return;
        }

        // The throbber covers the detail request; the success path restores Default, and the
        // failure path's reload sets its own state.
        State = VisualState.InProgress;

        var orderDetailResult = await _ordersService.GetOrderAsync(order.OrderId);
        // The order is re-fetched because the list may be stale. A failed request, an order no
        // longer awaiting payment or a blank payment URL is treated as an expired payment, and the
        // first page is reloaded directly rather than through the queue.
        if (orderDetailResult.IsFailure || !orderDetailResult.Value.AwaitingPayment || string.IsNullOrWhiteSpace(orderDetailResult.Value.PaymentUrl))
        {
            _infoMessageService.ShowSnackbar("Срок оплаты истек", SnackbarImage.Error, 5);
            await LoadFirstPageOrders();
            return;
        }

        State = VisualState.Default;
        OpenPaymentCommand.Trigger(_paymentUrlHelper.GetParameter(orderDetailResult.Value.PaymentUrl, order.OrderId.ToString()));
    }
}
