/*
 * Backs the post-checkout screen: it picks the message and hint texts from the outcome and payment
 * type in its Parameter, loads order details on Start when payment did not fail, and exposes taps
 * as observable navigation streams. Start fills Items only when every order lookup succeeds, sends
 * the analytics events, then refreshes the cart whatever the outcome.
 */
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Analytics.AppCenter;
using Lanmerio.Common.Analytics.Firebase;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Cart.Enums;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Navigation;
using CSharpFunctionalExtensions;
using System.Collections.ObjectModel;
using System.Reactive.Subjects;

namespace Lanmerio.Common.Ecom.Cart.ViewModels
{
    [RequiresAuthorization]
    public class CheckoutSuccessViewModel : ScreenViewModel, IYandexMetricaScreenViewModel
    {
        /// <summary>
        /// An Offline payment always shows the OrderPlaced message, even when Type is
        /// PaymentFailed; any other payment type looks up by Type. Both this and HintText use the
        /// dictionary indexer, so a Type that is not a key throws.
        /// </summary>
        public string MessageText => _parameter.PaymentType == PaymentType.Offline ?
            _messageTextValues[CheckoutSuccessType.OrderPlaced] :
            _messageTextValues[_parameter.Type];
        public string HintText => _hintTextValues[_parameter.Type];
        public string ActionButtonText => "Перейти на главную";
        public string TrackButtonText => "Отследить заказ";

        /// <summary>
        /// Each read wraps the same subject in a new Debounce(300) sequence, so every subscriber
        /// gets its own debounced view of the taps from OnContinueClick.
        /// </summary>
        public IObservable<System.Reactive.Unit> NavigateToHomeCommand => _onNavigateToHome.Debounce(300);
        public IObservable<System.Reactive.Unit> NavigateToOrders => _onNavigateToOrders.Debounce(300);

        /// <summary>
        /// Read-only view over _items; it stays empty until Start loads every order successfully.
        /// </summary>
        public ReadOnlyObservableCollection<CheckoutItemViewModel> Items { get; }

        private readonly Subject<System.Reactive.Unit> _onNavigateToHome = new();
        private readonly Subject<System.Reactive.Unit> _onNavigateToOrders = new();

        private readonly Parameter _parameter;
        private readonly ILogService _logService;
        private readonly CheckoutService _checkoutService;
        private readonly Cart _cart;

        private readonly Dictionary<CheckoutSuccessType, string> _messageTextValues = new()
        {
            { CheckoutSuccessType.OrderPlaced, "Спасибо за заказ!" },
            { CheckoutSuccessType.PaymentCompleted, "Спасибо за заказ!" },
            { CheckoutSuccessType.PaymentFailed, "К сожалению, оплата не удалась." }
        };

        private readonly Dictionary<CheckoutSuccessType, string> _hintTextValues = new()
        {
            { CheckoutSuccessType.OrderPlaced, "Мы отправили детали заказа на ваш адрес электронной почты" },
            { CheckoutSuccessType.PaymentCompleted, "Мы отправили детали заказа на ваш адрес электронной почты" },
            { CheckoutSuccessType.PaymentFailed, "Попробуйте повторить заказ." }
        };

        /// <summary>
        /// Writable backing list; only Start replaces its contents, in a single ReplaceRange call.
        /// </summary>
        private readonly ObservableRangeCollection<CheckoutItemViewModel> _items;
        public CheckoutSuccessViewModel(Parameter parameter, CheckoutService checkoutService, Cart cart, ILogService logService)
        {
            _parameter = parameter;
            _checkoutService = checkoutService;
            _cart = cart;
            _logService = logService;
            _items = new ObservableRangeCollection<CheckoutItemViewModel>();

            Items = _items.AsReadOnly();
        }

        private bool _tabBarVisible;
        public override bool TabBarVisible
        {
            get => _tabBarVisible;
            protected set
            {
                // The equality check means setting the current value raises no PropertyChanged.
                if (_tabBarVisible != value)
                {
                    _tabBarVisible = value;
                    RaisePropertyChanged();
                }
            }
        }
        string IYandexMetricaScreenViewModel.ScreenNameForBaseEvents { get; } = "";
        string IYandexMetricaScreenViewModel.ScreenName { get; } = "ThankYou";

        public override async Task Start()
        {
            await base.Start();

            // A failed payment skips the order lookup and both purchase analytics events, leaving
            // Items empty.
            if (_parameter.Type != CheckoutSuccessType.PaymentFailed)
            {
                var orderDetailsResult = await _checkoutService.OrderData(_parameter.OrderIds);

                // The result is all or nothing. With OrderIds ["A","B"], if "B" fails, no item is
                // shown and no purchase is reported, and one error is logged and reported with
                // orderIds "A,B".
                if (orderDetailsResult.All(r => r.IsSuccess))
                {
                    var items = orderDetailsResult
                        .Select(item => new CheckoutItemViewModel(item.Value).AddTo(CloseDisposable))
                        .ToArray();
                    _items.ReplaceRange(items);

                    AppAnalytics.Ecom.SuccessfulPurchase(
                        _cart.CartId,
                        orderDetailsResult.Select(res => res.Value).ToArray()
                    );
                }
                else
                {
                    foreach (var res in orderDetailsResult)
                    {
                        if (!res.IsSuccess)
                        {
                            _logService.LogError(nameof(CheckoutSuccessViewModel), $"Ошибка при запросе данных заказа - {res.Error}", LogType.ApiRequest,
                                SystemType.ECom);
                            DevAnalytics.Report("Failed to get order data", new Dictionary<string, string>
                            {
                                { "orderIds", string.Join(",", _parameter.OrderIds) },
                                { "reason", res.Error.ToString() }
                            });
                        }
                    }
                }

                // Sent whenever payment did not fail, even if the order lookups failed.
                AppAnalytics.Firebase.Checkout(FirebaseCheckoutProgress.Thanks);
            }
            // Runs for every outcome, including PaymentFailed, after the analytics calls.
            await _cart.Update(false);
        }

        public override async Task OnResumed()
        {
            await base.OnResumed();

            // Runs on every resume, so returning to the screen logs the screen view again.
            AppAnalytics.Firebase.Screen("ThankYou", null);
        }

        public void OnContinueClick()
        {
            _onNavigateToHome.OnNext(System.Reactive.Unit.Default);
        }

        public void OnTrackClick()
        {
            _onNavigateToOrders.OnNext(System.Reactive.Unit.Default);
        }

        public class Parameter
        {
            public CheckoutSuccessType Type { get; }
            public string[] OrderIds { get; }
            public PaymentType PaymentType { get; }

            /// <summary>
            /// PaymentType defaults to NotDefined, so the Offline message override applies only
            /// when the caller passes Offline explicitly.
            /// </summary>
            public Parameter(CheckoutSuccessType type, string[] orderIds, PaymentType paymentType = PaymentType.NotDefined)
            {
                Type = type;
                OrderIds = orderIds;
                PaymentType = paymentType;
            }
        }
    }
}
