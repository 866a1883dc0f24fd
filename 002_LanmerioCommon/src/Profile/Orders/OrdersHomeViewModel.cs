/*
 * Drives the home-screen orders block. Load reads the first page of up to ten orders for an
 * authorized user and picks three things from it: a header order, the orders still in progress to
 * list, and a finished order to offer for repeating. Commands wired in the constructor send user
 * actions through PerformDebouncingTask into Load, payment and the two repeat flows, and each of
 * those subscriptions is added to Disposables. The repeat flows report progress by pushing
 * InProgress and then Default into _changeState, show a snackbar on failure and update the cart on
 * success. Logging in triggers a reload, and logging out clears only the header order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Profile.Orders.Enums;
using Lanmerio.Common.Profile.Orders.Models;
using Lanmerio.Common.Profile.Orders.Services;

namespace Lanmerio.Common.Profile.Orders
{
    public class OrdersHomeViewModel : BaseItemViewModel
    {
        private const bool ShowDateHeader = false;
        private const bool ShowNumberLongText = true;

        private readonly IUserContext _userContext;
        private readonly IOrdersService _ordersService;
        private readonly Cart _cart;
        private readonly IInfoMessageService _infoMessageService;
        private readonly PickupPointOrdersChecker _pickupPointOrdersChecker;
        private readonly IEnvironmentManager _environmentManager;

        /// <summary>
        /// Builds a list item for an order. Load passes false, this view model's own Disposables
        /// collection and true.
        /// </summary>
        private readonly Func<OrderListModel, bool, ICollection<IDisposable>, bool, HomeOrderItemViewModel>
            _orderItemVm;

        /// <summary>
        /// Builds the header view model from the first order of the page, with false as the flag.
        /// </summary>
        private readonly Func<OrderListModel, bool, LastOrderViewModel> _lastOrderVm;

        private LastOrderViewModel _lastOrder;
        private OrderListModel _lastCompletedOrder;
        private bool _isOrdersListLoaded;
        private bool _hasLastCompletedOrder;

        /// <summary>
        /// Cloned because the NumberFormat of InvariantCulture is read-only. Changing the clone's
        /// group separator in the constructor leaves the shared culture untouched.
        /// </summary>
        private readonly NumberFormatInfo _priceFormat = (NumberFormatInfo) CultureInfo.InvariantCulture.NumberFormat
            .Clone();

        /// <summary>
        /// Progress signal for the repeat flows: each sends InProgress before its request and
        /// Default when it ends normally. Subscribers read it through OnStateChanged.
        /// </summary>
        private readonly Subject<VisualState> _changeState = new();
        /// <summary>
        /// RepeatOrder pushes here, so the repeat request runs through the same
        /// PerformDebouncingTask pipeline as the commands and is not awaited by the caller.
        /// </summary>
        private readonly Subject<Unit> _repeatOrder = new();

        public OrdersHomeViewModel(IUserContext userContext,
            IOrdersService ordersService,
            Cart cart,
            IInfoMessageService infoMessageService,
            PickupPointOrdersChecker pickupPointOrdersChecker,
            Func<List<OrderItemViewModel>, Task> openPayment,
            Func<OrderListModel, bool, ICollection<IDisposable>, bool, HomeOrderItemViewModel> orderItemVm,
            IEnvironmentManager environmentManager,
            Func<OrderListModel, bool, LastOrderViewModel> lastOrderVm)
        {
            _priceFormat.NumberGroupSeparator = " ";

            _userContext = userContext;
            _ordersService = ordersService;
            _cart = cart;
            _infoMessageService = infoMessageService;
            _orderItemVm = orderItemVm;
            _lastOrderVm = lastOrderVm;
            _environmentManager = environmentManager;
            _pickupPointOrdersChecker = pickupPointOrdersChecker;
            // Login reloads the list and logout clears LastOrder; both handlers are attached once
            // per instance.
            _userContext.AfterLoggedIn += AfterLoggedIn;
            _userContext.AfterLoggedOut += AfterLoggedOut;

            _repeatOrder
                .PerformDebouncingTask(RepeatOrderAsync)
                .Subscribe()
                .AddTo(Disposables);

            ReloadCommand
                .PerformDebouncingTask(Load)
                .Subscribe()
                .AddTo(Disposables);

            // The analytics event is sent before the payment delegate runs, so it is recorded
            // whatever the delegate then does.
            PayCommand
                .PerformDebouncingTask((orders) =>
                {
                    AppAnalytics.AppMetrica.TrackEvent("myordersScreenButtonReturnToPayment");
                    return openPayment(orders);
                })
                .Subscribe()
                .AddTo(Disposables);

            RepeatLastCompletedOrderCommand
                .PerformDebouncingTask(RepeatLastCompletedOrderAsync)
                .Subscribe()
                .AddTo(Disposables);
        }

        public ObservableRangeCollection<HomeOrderItemViewModel> Orders { get; } = new();

        public string OrdersBlockTitle => "Мои заказы";

        public string AllButtonText => "Все";

        public string UnsuccessfulRepeatOrder => "Не удалось повторить заказ";

        public string RepeatCompletedOrderText => "Повторить прошлый заказ?";

        public LastOrderViewModel LastOrder
        {
            get => _lastOrder;
            private set
            {
                // Skipping equal values avoids raising PropertyChanged when Load assigns the same
                // object again.
                if (Equals(_lastOrder, value)) return;
                _lastOrder = value;
                RaisePropertyChanged();
            }
        }

        public OrderListModel LastCompletedOrder
        {
            get => _lastCompletedOrder;
            private set
            {
                if (Equals(_lastCompletedOrder, value)) return;
                _lastCompletedOrder = value;
                RaisePropertyChanged();
            }
        }

        public bool IsOrdersListLoaded
        {
            get => _isOrdersListLoaded;
            private set
            {
                if (_isOrdersListLoaded == value) return;
                _isOrdersListLoaded = value;
                RaisePropertyChanged();
            }
        }

        public bool HasLastCompletedOrder
        {
            get => _hasLastCompletedOrder;
            private set
            {
                if (_hasLastCompletedOrder == value) return;
                _hasLastCompletedOrder = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Событие для установки состояния секции в обработку или дефолт
        /// </summary>
        public IObservable<VisualState> OnStateChanged => _changeState.Debounce(300);

        public UICommand OnOpenCartCommand { get; } = new();

        public UICommand ReloadCommand { get; } = new();

        public UICommand RepeatLastCompletedOrderCommand { get; } = new();

        public UICommand<List<OrderItemViewModel>> PayCommand { get; } = new();

        public UICommand<IssuingAreaViewModel.Parameter> OpenIssuingZonePopupCommand { get; } = new();

        public UICommand<OrderItemViewModel> OpenIsArrivedPopupCommand { get; } = new();

        public UICommand<OrderDetailsViewModel.Parameter> NavigateToOrderDetailsCommand { get; } = new();

        public async Task Load()
        {
            // Lowered first so the block reads as not loaded during the fetch. For a guest it
            // stays false, and Orders, LastOrder and the completed-order state keep their old
            // values.
            IsOrdersListLoaded = false;
            if (!_userContext.Authorized)
            {
                return;
            }

            const int pageSize = 10;
            // Asks for page 1 with at most ten orders. Every choice below looks only at that page,
            // so older orders never count.
            var completed = await _ordersService.GetOrdersAsync(1, pageSize);
            // On failure or an empty page only the completed-order flag is reset; Orders and
            // LastOrder are not cleared.
            if (completed.IsFailure || !completed.Value.Any())
            {
                HasLastCompletedOrder = false;
                return;
            }

            Orders.Clear();
            // The last order's header shows delivery and car pickup orders only.
            LastOrder = completed.Value.First() is { DeliveryMethod: not DeliveryMethod.BySelf } lastOrder ? _lastOrderVm(lastOrder, false) : null;
            // Deferred query: only the first two InForm orders awaiting payment, in page order,
            // can be listed. With three such orders A, B and C, C is dropped, because InForm is
            // not among the other statuses shown below.
            var formingOrdersToDisplay = completed.Value
                .Where(c => c.Status == CustomerStatus.InForm && c.AwaitingPayment)
                .Take(2).Select(c => c.Id);
            LoadLastCompletedOrder(completed.Value);
            // The listed orders are those forming orders plus every order that is ready to issue,
            // taken out, on the way or being built, kept in page order.
            var result = completed.Value
                .Where(c => (formingOrdersToDisplay.Contains(c.Id) || c.Status == CustomerStatus.ReadyToIssue ||
                             c.Status == CustomerStatus.Takeout || c.Status == CustomerStatus.OnWay ||
                             c.Status == CustomerStatus.InProcessBuild))
                .Select(x => _orderItemVm(x, false, Disposables, true));

            Orders.ReplaceRange(result);

            // True only when at least one order passed the filter.
            IsOrdersListLoaded = Orders.Any();
        }

        /// <summary>
        /// Offers a repeat only when the page holds no active order. A single InForm,
        /// InProcessBuild, OnWay, ReadyToIssue or Takeout order turns the offer off.
        /// </summary>
        private void LoadLastCompletedOrder(LinkedList<OrderListModel> orders)
        {
            if (orders.FirstOrDefault(c =>
                    c.Status == CustomerStatus.InForm ||
                    c.Status == CustomerStatus.InProcessBuild ||
                    c.Status == CustomerStatus.OnWay ||
                    c.Status == CustomerStatus.ReadyToIssue ||
                    c.Status == CustomerStatus.Takeout)
                != null)
            {
                HasLastCompletedOrder = false;
                return;
            }

            // Among Delivered and Completed orders, the one with the latest CreatedAt wins,
            // whatever its position in the page.
            var lastCompletedOrder = orders
                .Where(c => c.Status == CustomerStatus.Delivered || c.Status == CustomerStatus.Completed)
                .OrderByDescending(c => c.CreatedAt)
                .FirstOrDefault();
            if (lastCompletedOrder != null)
            {
                LastCompletedOrder = lastCompletedOrder;
                HasLastCompletedOrder = true;
                return;
            }

            // Only the flag is lowered here and in the early return above; LastCompletedOrder
            // keeps whatever it held before.
            HasLastCompletedOrder = false;
        }

        public void OpenDetails()
        {
            // Does nothing when Load set no header order, for example when the first order of the
            // page was BySelf.
            if (LastOrder != null)
            {
                NavigateToOrderDetailsCommand.Trigger(new OrderDetailsViewModel.Parameter(LastOrder.OrderId));
            }
        }

        public void OpenDetailsById(int orderId)
            => NavigateToOrderDetailsCommand.Trigger(new OrderDetailsViewModel.Parameter(orderId));

        public void OnGetOrderClick(List<OrderItemViewModel> orders)
        {
            // The first order's delivery method picks the popup. BySelf sends the whole list to
            // the issuing-zone popup, Drive sends only the first order to the arrival popup, and
            // any other method does nothing. An empty list makes First throw.
            var firstOrder = orders.First();

            switch (firstOrder.Order.DeliveryMethod)
            {
                case DeliveryMethod.BySelf:
                {
                    OpenIssuingZonePopupCommand.Trigger(new IssuingAreaViewModel.Parameter(orders));
                    break;
                }
                case DeliveryMethod.Drive:
                    OpenIsArrivedPopupCommand.Trigger(firstOrder);
                    break;
            }
        }

        public void RepeatOrder()
        {
            // Returns at once; the work runs later in RepeatOrderAsync through the subscribed
            // pipeline.
            _repeatOrder.OnNext(Unit.Default);
        }

        /// <summary>
        /// Repeats the header order. On failure it shows a snackbar and returns state to Default.
        /// On success the cart update is awaited before OnOpenCartCommand fires.
        /// </summary>
        private async Task RepeatOrderAsync()
        {
            if (LastOrder == null)
            {
                return;
            }

            _changeState.OnNext(VisualState.InProgress);
            var response = await _ordersService.RepeatOrderAsync(LastOrder.OrderId);

            if (response.IsFailure)
            {
                _infoMessageService.ShowSnackbar(UnsuccessfulRepeatOrder, SnackbarImage.Error);
                _changeState.OnNext(VisualState.Default);

                return;
            }

            await _cart.Update(false);

            OnOpenCartCommand.Trigger();
            _changeState.OnNext(VisualState.Default);
        }

        /// <summary>
        /// Fetches the last completed order but relies only on whether that call succeeded; the
        /// fetched value is not read. On success it updates the cart, opens that order's details
        /// and only then sends the analytics event.
        /// </summary>
        private async Task RepeatLastCompletedOrderAsync()
        {
            if (LastCompletedOrder == null)
            {
                return;
            }

            _changeState.OnNext(VisualState.InProgress);
            var response = await _ordersService.GetOrderAsync(LastCompletedOrder.Id);

            if (response.IsFailure)
            {
                _infoMessageService.ShowSnackbar(UnsuccessfulRepeatOrder, SnackbarImage.Error);
                _changeState.OnNext(VisualState.Default);

                return;
            }

            await _cart.Update(false);

            // LastCompletedOrder is read again after the awaits, so a reload that finished in
            // between would change which order opens.
            NavigateToOrderDetailsCommand.Trigger(new OrderDetailsViewModel.Parameter(LastCompletedOrder.Id));
            _changeState.OnNext(VisualState.Default);
            AppAnalytics.AppMetrica.RepeatLastCompletedOrderTapped();
        }

        private void ClearLastOrder()
        {
            LastOrder = null;
        }

        /// <summary>
        /// Logout resets only the header order; Orders and the completed-order state stay as they
        /// were until the next Load.
        /// </summary>
        private Task AfterLoggedOut()
        {
            ClearLastOrder();
            return Task.CompletedTask;
        }

        private Task AfterLoggedIn()
        {
            // Goes through ReloadCommand rather than calling Load directly, so a login reload uses
            // the same subscribed pipeline as a manual reload.
            ReloadCommand.Trigger();
            return Task.CompletedTask;
        }
    }
}
