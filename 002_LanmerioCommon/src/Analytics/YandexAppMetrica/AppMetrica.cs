/*
 * Collects app analytics through two channels. Typed screen, product, cart, checkout and purchase
 * reports go straight to IMetricaPlatformSdk and are copied to the log. Named custom events become
 * rows of a CSV batch that MetricaCsvRepository stores and sends. Each row is keyed either by the
 * analytics device id (for guests and replayed events) or by the profile id, and a batch holds
 * rows of one kind only. Events that need the device id before SetDeviceId supplies it wait in a
 * queue and are replayed when it arrives. BeginCheckoutEvent and SuccessPaymentScreenViewAsync
 * share checkout data through a swapped TaskCompletionSource, so the purchase report reuses what
 * checkout recorded.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics.YandexAppMetrica.DataStores;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Search;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using Lanmerio.Common.Logs;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Profile.Orders.Models;
using Lanmerio.Common.Profile.Orders.Services;
using CSharpFunctionalExtensions;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;

namespace Lanmerio.Common.Analytics.YandexAppMetrica;

/// <summary>
/// As an application state observer, only pausing has an effect: it saves the open batch. Start and
/// OnResumed do nothing.
/// </summary>
public class AppMetrica : IApplicationStateObserver
{
      public const string MetricaSdkApiKey = "YOUR_APPMETRICA_API_KEY";

      /// <summary>
      /// Number of data rows in the open batch, not counting the header; it is reset to zero
      /// together with _csvString whenever the batch is handed off.
      /// </summary>
      private int _eventsCount;
      /// <summary>
      /// Empty means no batch is open; the next row writes the header first, and a row of the other
      /// id kind hands off the open batch before starting a new one.
      /// </summary>
      private string _csvString = string.Empty;
      /// <summary>
      /// Analytics device id from SetDeviceId; while it is blank, events that must be keyed by it
      /// are queued instead of written.
      /// </summary>
      private string _metricaDeviceID = string.Empty;
      /// <summary>
      /// Rows per batch before TrackEvent hands it off; the screen-change handler also uses it as a
      /// millisecond delay, so changing it changes both.
      /// </summary>
      private const int EventsLimitPerCsv = 100;
      /// <summary>
      /// Event name and JSON pairs waiting for the device id; TrackQueuedEvents replays and then
      /// clears them.
      /// </summary>
      private readonly ICollection<(string eventName, string data)> _eventsQueue = [];
      private readonly ScreenDataStore _screenDataStore;
      private readonly Lanmerio.Common.Ecom.Search.Infrastructure.SearchProductsRepository _searchRepository;
      private readonly IDeviceService _deviceService;
      private readonly IUserContext _userContext;
      private readonly MetricaCsvRepository _metricaCsvRepository;

      private readonly Lanmerio.Common.Ecom.Cart.Cart _cart;
      private readonly IMetricaPlatformSdk _metricaPlatformSdk;
      private readonly ILogService _logService;
      private readonly IEcomContext _ecomContext;
      private readonly IOrdersService _ordersService;

      /// <summary>
      /// Active store id as text, or null until the ecom context is initialized; it is read afresh
      /// on each use, so consecutive events can carry different stores.
      /// </summary>
      private string StoreId => !_ecomContext.Initialized ? null : Convert.ToString(_ecomContext.ActiveStore.Id);

      private bool IsCurrentScreenSearch => _screenDataStore
    .GetCurrentScreenViewModelType() is SearchProductsResultViewModel;

      /// <summary>
      /// Search query only when the current screen is search results; otherwise null, so events
      /// outside search carry no query.
      /// </summary>
      private string? CurrentSearchQueryIfCurrentScreenIsSearch => IsCurrentScreenSearch
                  ? _searchRepository.CurrentSearchQuery
                  : null;

      private bool IsPreviousScreenSearch => _screenDataStore
          .GetPreviousScreenViewModelType() is SearchProductsResultViewModel;

      /// <summary>
      /// Returns the repository's current query when the previous screen was search results, else
      /// null; ProductDetailScreenView uses it so a details page reached from search keeps the
      /// query.
      /// </summary>
      private string? PreviousSearchQueryIfCurrentScreenIsSearch => IsPreviousScreenSearch
                  ? _searchRepository.CurrentSearchQuery
                  : null;

      public AppMetrica(
          IUserContext userContext,
          ScreenDataStore screenDataStore,
          MetricaCsvRepository metricaCsvRepository,
          Lanmerio.Common.Ecom.Cart.Cart cart,
          IDeviceService deviceService,
          IMetricaPlatformSdk metricaPlatformSdk,
          ILogService logService,
          SearchProductsRepository searchRepository,
          IEcomContext ecomContext,
          CheckoutService checkoutService,
          IOrdersService ordersService)
      {
            _deviceService = deviceService;
            _metricaPlatformSdk = metricaPlatformSdk;
            _logService = logService;
            _searchRepository = searchRepository;
            _ecomContext = ecomContext;
            _ordersService = ordersService;
            _userContext = userContext;
            _screenDataStore = screenDataStore;
            _metricaCsvRepository = metricaCsvRepository;
            _cart = cart;
            // Each login reports AuthSuccess with an empty payload via AppAnalytics.AppMetrica;
            // the handler finishes synchronously and returns a completed task.
            _userContext.AfterLoggedIn += () =>
            {
                  AppAnalytics.AppMetrica.TrackEvent(AppMetricaConstants.AuthSuccess, "", false);
                  return Task.CompletedTask;
            };
            // Screen views bypass the CSV batch and go directly to ReportShowScreen, then to the
            // log.
            _screenDataStore.OnScreenChanged = async (screenViewModel, searchQuery) =>
            {
                  await Task.Delay(EventsLimitPerCsv);
                  var screenName = screenViewModel.ScreenNameForBaseEvents;
                  // Screens without a base-event name are not reported.
                  if (string.IsNullOrEmpty(screenName)) return;
                  // A search results screen is reported only once its query is non-blank, so an
                  // empty search screen produces no show event.
                  if (screenViewModel is SearchProductsResultViewModel && string.IsNullOrWhiteSpace(searchQuery)) return;
                  _metricaPlatformSdk.ReportShowScreen(screenName, StoreId, searchQuery);
                  _logService.LogInfo("baseEventSourceData: showScreenEvent", $"screen name: {screenName}, store id: {StoreId}, search query: \"{searchQuery}\"", Lanmerio.Common.Logs.LogType.UserAction, SystemType.YandexAppMetrica);
            };
      }

      public void Start()
      {
      }

      public void OnResumed()
      {
      }

      public void OnPaused()
      {
            // Saves the open batch as it is without resetting it, so rows keep accumulating into
            // the same batch after the app resumes.
            _metricaCsvRepository.SaveNotFullCsv(_csvString);
      }

      /// <summary>
      /// A blank id leaves queued events waiting; a non-blank one replays them under that id.
      /// </summary>
      public void SetDeviceId(string deviceID)
      {
            _metricaDeviceID = deviceID;
            if (_eventsQueue.Any() && !string.IsNullOrWhiteSpace(_metricaDeviceID))
                  TrackQueuedEvents();
      }

      /// <summary>
      /// Screen name and query come from the passed view model rather than the screen store; the
      /// product is logged as JSON.
      /// </summary>
      public void ProductCardView(Product product, IYandexMetricaScreenViewModel screenViewModel)
      {
            var screenName = screenViewModel.ScreenName;
            var searchQuery = screenViewModel.SearchQuery;
            var productJsn = JsonConvert.SerializeObject(product);
            _metricaPlatformSdk.ReportProductCardEvent(product, screenName, StoreId, searchQuery);
            _logService.LogInfo("baseEventSourceData: showProductCardEvent", $"screen name: {screenName}\nstore id:\n{StoreId}\nsearch query:\n{searchQuery}\nproduct:\n{productJsn}", LogType.UserAction, SystemType.YandexAppMetrica);
      }

      /// <summary>
      /// Reports the details against the previous screen's name and, if that screen was search
      /// results, the current search query.
      /// </summary>
      public void ProductDetailScreenView(Product product)
      {
            var searchQuery = PreviousSearchQueryIfCurrentScreenIsSearch;
            var screenName = GetPreviousScreenName();
            var productJsn = JsonConvert.SerializeObject(product);
            _metricaPlatformSdk.ReportProductDetails(product, screenName, StoreId, searchQuery);
            _logService.LogInfo("baseEventSourceData: showProductDetailsEvent", $"screen name: {screenName}\nstore id:\n{StoreId}\nsearch query:\n{searchQuery}\nproduct:\n{productJsn}", LogType.UserAction, SystemType.YandexAppMetrica);
      }

      /// <summary>
      /// diff is the quantity change passed through unchanged; screen name and query come from the
      /// current screen.
      /// </summary>
      public void AddToCart(ProductOffer product, double diff)
      {
            var screenName = GetCurrentScreenName();
            var productJsn = JsonConvert.SerializeObject(product);
            _metricaPlatformSdk.ReportAddCartItem(product, diff, screenName, StoreId, CurrentSearchQueryIfCurrentScreenIsSearch);
            _logService.LogInfo("baseEventSourceData: addCartItemEvent", $"screen name: {screenName}\nstore id: {StoreId}\nsearch query:  {CurrentSearchQueryIfCurrentScreenIsSearch}\nqty: {diff}\nproduct: {productJsn}", LogType.UserAction, SystemType.YandexAppMetrica);
      }

      public void RemoveFromCart(ProductOffer product, double diff)
      {
            var screenName = GetCurrentScreenName();
            var productJsn = JsonConvert.SerializeObject(product);
            _metricaPlatformSdk.ReportRemoveCartItem(product, diff, screenName, StoreId, CurrentSearchQueryIfCurrentScreenIsSearch);
            _logService.LogInfo("baseEventSourceData: removeCartItemEvent", $"screen name: {screenName}\nstore id: {StoreId}\nsearch query: {CurrentSearchQueryIfCurrentScreenIsSearch}\nqty: {diff}\nproduct: {productJsn}", LogType.UserAction, SystemType.YandexAppMetrica);
      }

      /// <summary>
      /// Opening the cart hands off any pending rows at once instead of waiting for a full batch.
      /// </summary>
      public void CartScreenView()
      {
            SendCsvIgnoreLimit();
      }

      /// <summary>
      /// Writes two emptyCartScreen rows: {"screenView":true}, then {"toCatalogue":"shown"}.
      /// </summary>
      public void OpenEmptyCartScreenWithToCatalogueButton()
      {
         TrackEmptyCartScreen<bool>("screenView", true);
        TrackEmptyCartScreenButtonShown("toCatalogue");
      }

      public void TrackEmptyCartFavoritesShown() => TrackEmptyCartScreenButtonShown("toFavorites");

      public void TrackEmptyCartRepeatLastOrderShown() => TrackEmptyCartScreenButtonShown("repeatLastOrder");

      private void TrackEmptyCartScreenButtonShown(string button) => TrackEmptyCartScreen(button, "shown");

      /// <summary>
      /// Wraps one key and value into a JSON object and writes it as an emptyCartScreen row. For
      /// example, ("toFavorites", "shown") gives {"toFavorites":"shown"}. The generic T keeps the
      /// screen-view flag a JSON boolean.
      /// </summary>
      private void TrackEmptyCartScreen<T>(string event_, T value)
      {
            var eventDict = new Dictionary<string, T>()
            {
                  {event_, value }
            };
            var eventJson = JsonConvert.SerializeObject(eventDict);
            TrackEvent("emptyCartScreen", eventJson);
      }

      public void OnEmptyCartScreenToCatalogueClick()
      {
            OnEmptyCartScreenToButtonClick("toCatalogue");
      }

      public void OnEmptyCartScreenToFavoritesClick()
      {
            OnEmptyCartScreenToButtonClick("toFavorites");
      }

      public void OnEmptyCartScreenRepeatLastOrderClick()
      {
            OnEmptyCartScreenToButtonClick("repeatLastOrder");
      }

      /// <summary>
      /// Click rows use the same emptyCartScreen event name as shown rows; they are told apart by
      /// the value "click".
      /// </summary>
      private void OnEmptyCartScreenToButtonClick(string button)
      {
            var eventDict = new Dictionary<string, string>()
            {
                  {button,"click"}
            };
            var eventJson = JsonConvert.SerializeObject(eventDict);
            TrackEvent("emptyCartScreen", eventJson);
      }

      public void CheckoutScreenView()
      {
            SendCsvIgnoreLimit();
      }

      /// <summary>
      /// Order data of the latest checkout. BeginCheckoutEvent swaps in a fresh source, and
      /// SuccessPaymentScreenViewAsync awaits whichever one is current. The initial source
      /// completes only when the first checkout begins.
      /// </summary>
      TaskCompletionSource<Dictionary<string, OrderEventBody>?> _ordersAtCheckout = new();

      public async Task BeginCheckoutEvent(IYandexMetricaScreenViewModel screenViewModel, string[] orderIds, string promocode)
      {
            var ordersAtCheckout = new Dictionary<string, OrderEventBody>();
            var tcs = new TaskCompletionSource<Dictionary<string, OrderEventBody>?>();
            // The atomic swap means a checkout that starts later replaces an earlier one's source,
            // so a payment handler arriving afterwards awaits the newer data.
            var prevTcs = Interlocked.Exchange(ref _ordersAtCheckout, tcs);

            // The cart is copied before the delay, so later cart changes do not alter the reported
            // items.
            var allCartItems = _cart.Items.ToList();
            // Completes the replaced source with an empty map, so a payment handler still awaiting
            // it stops waiting and reports no purchases.
            prevTcs.TrySetResult(new());

            await Task.Delay(3000);

            var orders = new List<OrderModel>();
            // Orders that fail to load are skipped and get no begin-checkout or purchase report.
            foreach (var orderId in orderIds)
            {
                  var orderResult = await _ordersService.GetOrderAsync(orderId);
                  if (orderResult.IsSuccess){
                        orders.Add(orderResult.Value);
                  }
            }

            // Each order gets the cart items whose IsAdult matches its own. A cart split into
            // adult and non-adult orders therefore reports each part under its own order number.
            foreach (var order in orders)
            {
                  var orderEvent = new OrderEventBody
                  {
                        OrderNumber = order.Number,
                        CartItems = allCartItems.Where(x => x.IsAdult == order.IsAdult).ToList(),
                        ScreenName = screenViewModel.ScreenName,
                        Afil = StoreId,
                        ReceiveMethodId = $"{(int)_ecomContext.ReceivingMethod}",
                  };
                  // Keyed by order number; a repeated number keeps the later entry.
                  ordersAtCheckout[order.Number] = orderEvent;

                  _metricaPlatformSdk.ReportBeginCheckout(
                        orderEvent.OrderNumber,
                        products: orderEvent.CartItems,
                        screenName: orderEvent.ScreenName,
                        storeAfilNumber: orderEvent.Afil,
                        receiveMethodId: orderEvent.ReceiveMethodId
                  );

                  var paramsJson = JsonConvert.SerializeObject(orderEvent);
                  _logService.LogInfo("baseEventSourceData: beginCheckoutEvent", paramsJson, LogType.UserAction, SystemType.YandexAppMetrica);
            }

            // Publishes the collected orders, possibly none, to whoever awaits this checkout's
            // source.
            tcs.TrySetResult(ordersAtCheckout);
      }

      /// <summary>
      /// Writes a promoClick row such as {"source":"seasonal","id":"7","name":"..."}.
      /// </summary>
      public void SeasonOfferClick(Promotion promotion)
      {
            var eventDict = new
            {
                  source = "seasonal",
                  id = promotion.Id.ToString(),
                  name = promotion.Name
            };
            var eventJson = JsonConvert.SerializeObject(eventDict);
            TrackEvent("promoClick", eventJson);
      }
      public async Task SuccessPaymentScreenViewAsync(OrderDetailsDto[] orderDetails)
      {
            // If called before any checkout has begun, this waits until one does and then sees an
            // empty map.
            var ordersAtCheckout = await _ordersAtCheckout.Task;
            foreach (var order in orderDetails)
            {
                  var payment = order.Payments?.FirstOrDefault();
                  var totalPrice = payment?.Sum.Value;

                  // Only orders recorded at checkout are reported as purchases. Items, screen,
                  // store and receive method come from the checkout; the coupon comes from the
                  // order details, with a missing one sent as "".
                  if (ordersAtCheckout.TryGetValue(order.Order.Number, out var orderInfo))
                  {
                        var purchaseEvent = new
                        {
                              orderNumber = order.Order.Number,
                              coupon = order.Order.Promocode ?? "",
                              cartItems = orderInfo.CartItems,
                              screenName = orderInfo.ScreenName,
                              afil = orderInfo.Afil,
                              receiveMethodId = orderInfo.ReceiveMethodId,
                        };

                        _metricaPlatformSdk.ReportPurchase(purchaseEvent.orderNumber, purchaseEvent.cartItems, purchaseEvent.screenName, purchaseEvent.afil, purchaseEvent.receiveMethodId, coupon: purchaseEvent.coupon);

                        var paramsJson = JsonConvert.SerializeObject(purchaseEvent);
                        _logService.LogInfo("baseEventSourceData: purchaseEvent", paramsJson, LogType.UserAction, SystemType.YandexAppMetrica);

                  }
            }
            // Flushes pending rows once the purchases are reported.
            SendCsvIgnoreLimit();
      }

      public void AddLoyaltyCardToWallet()
      {
            // The platform's text form goes into the payload, e.g. {"platform":"Android"}.
            var platform = DeviceInfo.Platform.ToString();
            var eventDict = new
            {
                  platform
            };
            var eventJson = JsonConvert.SerializeObject(eventDict);
            TrackEvent("addLoyaltyCardToWallet", eventJson);
      }

      public void AlreadyActiveLoyalityCardView()
      {
            TrackEvent("AlreadyActiveLoyalityCard_view");
      }

      /// <summary>
      /// These loyalty events use the method's own name as the event name, so renaming the method
      /// changes what is reported.
      /// </summary>
      public void ActivateLoyaltyPlasticCard()
      {
            TrackEvent(nameof(ActivateLoyaltyPlasticCard));
      }

      public void ScanLoyaltyManualInput()
      {
            TrackEvent(nameof(ScanLoyaltyManualInput));
      }

      public void ScanLoyaltySuccess()
      {
            TrackEvent(nameof(ScanLoyaltySuccess));
      }

      public void ScanLoyaltyError()
      {
            TrackEvent(nameof(ScanLoyaltyError));
      }

      public void СreateLoyaltyVirtualCard()
      {
            TrackEvent(nameof(СreateLoyaltyVirtualCard));
      }

      public void ActivationLoyaltyCardSuccess()
      {
            TrackEvent(nameof(ActivationLoyaltyCardSuccess));
      }

      public void TapTabbarLoyalty()
      {
            TrackEvent(nameof(TapTabbarLoyalty));
      }

      public void TapMainOnLoyaltyCard()
      {
            TrackEvent(nameof(TapMainOnLoyaltyCard));
      }

      public void TapMainOnMyOffers()
      {
            TrackEvent(nameof(TapMainOnMyOffers));
      }

      public void TapLoyaltyOnCashback()
      {
            TrackEvent(nameof(TapLoyaltyOnCashback));
      }

      public void TapLoyaltyOnDetails()
      {
            TrackEvent(nameof(TapLoyaltyOnDetails));
      }

      public void TapLoyaltyOnScoreStatistic()
      {
            TrackEvent(nameof(TapLoyaltyOnScoreStatistic));
      }

      public void TapLoyaltyOnShareBonus()
      {
            TrackEvent(nameof(TapLoyaltyOnShareBonus));
      }

      public void TapLoyaltyOnAllOffers()
      {
            TrackEvent(nameof(TapLoyaltyOnAllOffers));
      }

      public void OpenQrTapped(LoyaltyCardQrPreviewViewModel.OpenedFrom openedFrom)
      {
            // HomeTab maps to Main, LoyaltyTab to Loyalty, and any other source to noConnection.
            var optionalFrom = openedFrom switch
            {
                  LoyaltyCardQrPreviewViewModel.OpenedFrom.HomeTab => "Main",
                  LoyaltyCardQrPreviewViewModel.OpenedFrom.LoyaltyTab => "Loyalty",
                  _ => "noConnection",
            };

            var eventDict = new
            {
                  from = optionalFrom
            };
            var eventJson = JsonConvert.SerializeObject(eventDict);
            TrackEvent("goToQrCode", eventJson);
      }

      /// <summary>
      /// Unlike the nameof-based events above, these methods report fixed names that differ from
      /// the method names.
      /// </summary>
      public void OpenLoyaltyQuestions()
      {
            TrackEvent("TapLoyaltyOnQuestions");
      }

      public void OpenLoyaltyFeedback()
      {
            TrackEvent("TapLoyaltyOnContact");
      }

      public void OpenLoyaltyAddCard()
      {
            TrackEvent("TapLoyaltyAddPlasticCard");
      }

      public void OpenLoyaltyRules()
      {
            TrackEvent("TapLoyaltyOnRules");
      }

      public void SocialStatusConfirmed()
      {
            TrackEvent("SocialStatusConfirmed_view");
      }

      public void SocialStatusNotConfirmed()
      {
            TrackEvent("SocialStatusNotConfirmed_view");
      }

      public void OpenOrderDetails()
      {
            TrackEvent("HistoryOrderCompositionScreen_view");
      }

      public void LoyaltyQrOpened()
      {
            TrackEvent("qrCodeScreen_view");
      }

      public void PersonalOfferCellDisplayed(int id, string name)
      {

      }

      public void PersonalOfferTapped(int id, string name, int positon, IYandexMetricaScreenViewModel from)
      {
            // A null screen name is sent as an empty from value.
            var eventDict = new { from = from.ScreenName ?? "", offerId = id, offerName = name, offerPosition = positon };
            var eventJson = JsonConvert.SerializeObject(eventDict);
            TrackEvent("personalOfferClick", eventJson);
      }
      /// <summary>
      /// Both repeat-order events flush right after writing, so their rows go out without waiting
      /// for a full batch.
      /// </summary>
      public void RepeatLastCompletedOrderTapped()
      {
            TrackEvent("mainScreenButtonRepeatOrderClick");
            SendCsvIgnoreLimit();
      }

      public void RepeatLastCompletedOrderShown()
      {
            TrackEvent("mainScreenButtonRepeatOrderShown");
            SendCsvIgnoreLimit();
      }

      private void SendCsvIgnoreLimit()
      {
            // With limit 1 the batch is sent whenever it holds at least one row; with no rows,
            // nothing happens.
            SendIfLimitIsReached(_csvString, _eventsCount, 1);
      }

      /// <summary>
      /// Turns name/value pairs into one JSON object; ("a","1"),("b","2") gives {"a":"1","b":"2"},
      /// and no pairs give {}. A repeated name makes ToDictionary throw.
      /// </summary>
      public void TrackEvent(string eventName, params (string, string)[] eventParams)
      {
            var paramDic = eventParams.ToDictionary(kvp => kvp.Item1, kvp => kvp.Item2);
            var paramsJson = JsonConvert.SerializeObject(paramDic);
            TrackEvent(eventName, paramsJson);
      }

      /// <summary>
      /// Appends one CSV row to the open batch, or queues the event when the id it needs is
      /// missing. Sending happens only through SendIfLimitIsReached.
      /// </summary>
      private void TrackEvent(string eventName, string eventJson = "", bool forceMetricaDeviceID = false)
      {
            try
            {
                  // Guests and replayed events are keyed by the analytics device id; signed-in
                  // users are keyed by their profile.
                  var sendWithMetricaDeviceID = forceMetricaDeviceID || !_userContext.Authorized;
                  // Without a device id yet, the event is queued; TrackQueuedEvents writes it
                  // later.
                  if (sendWithMetricaDeviceID && string.IsNullOrWhiteSpace(_metricaDeviceID))
                  {
                        _eventsQueue.Add((eventName, eventJson));
                        return;
                  }
                  var applicationID = "YOUR_APPMETRICA_APPLICATION_ID";
                  // Signed-in rows use the profile's MagentoAccountId, or the device Udid when
                  // there is no profile.
                  var deviceID = sendWithMetricaDeviceID
                              ? _metricaDeviceID
                              : _userContext.Profile?.MagentoAccountId.ToString() ?? _deviceService.Udid;
                  var timeStamp = TimeHelper.CurrentUnixTimeStamp.ToString();
                  // CSV quoting doubles the inner quotes and wraps the whole JSON in quotes.
                  // {"a":"1"} becomes "{""a"":""1""}", so its commas stay inside one field.
                  var escapedEventJson = $"\"{eventJson.Replace("\"", "\"\"")}\"";
                  var header = sendWithMetricaDeviceID
                              ? "application_id,appmetrica_device_id,event_name,event_timestamp,event_json"
                              : "application_id,profile_id,event_name,event_timestamp,event_json";
                  // If the open batch starts with the other id kind's header, it is handed off
                  // first. An open batch always has at least one row, so limit 1 sends it.
                  if (!string.IsNullOrEmpty(_csvString) && !_csvString.StartsWith(header))
                        SendIfLimitIsReached(_csvString, _eventsCount, 1);
                  if (string.IsNullOrEmpty(_csvString))
                        _csvString = header;
                  var newLine = $"\n{applicationID},{deviceID},{eventName},{timeStamp},{escapedEventJson}";
                  _csvString += newLine;
                  _eventsCount += 1;
                  // With 99 rows open, this row brings the count to 100, and the batch is sent and
                  // reset.
                  SendIfLimitIsReached(_csvString, _eventsCount, EventsLimitPerCsv);
            }
            catch (Exception ex)
            {
                  // Errors are printed and then rethrown to the caller.
                  Console.WriteLine(ex);
                  throw;
            }
      }

      private void TrackQueuedEvents()
      {
            // Replays with the device id forced, so the rows use the device-id header even if the
            // user has since signed in. SetDeviceId calls this only with a non-blank id, so
            // nothing is re-queued before Clear.
            _eventsQueue.ForEach(e => TrackEvent(e.eventName, e.data, true));
            _eventsQueue.Clear();
      }

      /// <summary>
      /// Hands csvData to the repository once eventsCount reaches limit and starts an empty batch;
      /// below the limit, nothing changes.
      /// </summary>
      private void SendIfLimitIsReached(string csvData, int eventsCount, int limit)
      {
            if (eventsCount < limit) return;
            _metricaCsvRepository.SaveCsvToPoolAndTryToSend(csvData);
            _csvString = string.Empty;
            _eventsCount = 0;
      }

      /// <summary>
      /// Empty string when the store returns no previous screen view model.
      /// </summary>
      private string GetPreviousScreenName()
            => _screenDataStore.GetPreviousScreenViewModelType()?.ScreenName ?? "";
      
      private string GetCurrentScreenName()
            => _screenDataStore.GetCurrentScreenViewModelType()?.ScreenName ?? "";

      /// <summary>
      /// Data for one order captured at checkout; it is kept until the payment screen reports the
      /// purchase and is serialized into the log.
      /// </summary>
      private sealed class OrderEventBody
      {
            public required string OrderNumber { get; init; }
            public required IReadOnlyList<ProductOffer> CartItems { get; init; }
            public required string ScreenName { get; init; }
            public required string Afil { get; init; }
            public required string ReceiveMethodId { get; init; }
      }
}
