/*
 * Drives an in-app checkout page: it decides, URL by URL, whether the web view should load a page
 * or whether the app handles it, and turns payment results into navigation signals. The web view
 * reports to OnPageLoading, OnPageLoaded and OnError. OnPageLoading either triggers a UI command,
 * pushes a value into a subject, or lets the page load. A return-URL match goes through
 * _redirectToResult to OnRedirectToReturnUrl, and a failure-URL match leads to the not-paid
 * screen. Start must run before any page events, because it wires the subjects to their handlers
 * and subjects don't replay earlier values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Web;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Cart.Enums;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet;

#nullable disable
namespace Lanmerio.Common.Ecom.Cart.ViewModels
{
    [RequiresAuthorization]
    public class CheckoutWebViewModel : ScreenViewModel
    {
        /// <summary>
        /// Injected services, all assigned once in the constructor; the parameter supplies the
        /// start URL, the return and failure substrings, and the order ids.
        /// </summary>
        private readonly ILogService _logService;
        private readonly IUserContext _userContext;
        private readonly CheckoutWebViewModel.Parameter _parameter;
        private readonly CheckoutService _checkoutService;
        private readonly IEcomContext _ecomContext;
        private readonly IInfoMessageService _infoMessageService;
        private readonly IAppAvailabilityService _appAvailabilityService;
        /// <summary>
        /// Any URL containing one of these substrings is swallowed: OnPageLoading returns true for
        /// it and OnPageLoaded leaves State unchanged.
        /// </summary>
        private readonly string[] _urlsToIgnore = new string[3]
        {
            "favicon",
            "about:blank",
            "https://ru.id.group-ib.com/id.html"
        };
        /// <summary>
        /// URLs containing this substring go to OpenSystemBrowserCommand rather than loading in the
        /// web view.
        /// </summary>
        private readonly string[] _urlsToOpenSystemBrowser = new string[1]
        {
            "sberbank.com/ru/certificates"
        };
        /// <summary>
        /// Matched with Contains anywhere in the URL, and checked before the system-browser and
        /// return/failure rules, so it takes precedence over them.
        /// </summary>
        private readonly string _mirPayHost = "pay.mironline.ru";
        /// <summary>
        /// Each getter below wraps the matching subject in the project's Debounce helper with 300,
        /// and builds a new observable on every read.
        /// </summary>
        private readonly Subject<CheckoutSuccessViewModel.Parameter> _successfulPaymentSubject = new Subject<CheckoutSuccessViewModel.Parameter>();
        private readonly Subject<Unit> _returnToCheckoutSubject = new Subject<Unit>();
        private readonly Subject<Unit> _returnToCartSubject = new Subject<Unit>();
        private readonly Subject<Unit> _reloadSubject = new Subject<Unit>();
        private readonly Subject<string> _redirectToResult = new Subject<string>();
        private readonly Subject<Unit> _mirPayNotFoundSubject = new Subject<Unit>();
        private string _title = "Оплата";
        private bool _tabBarVisible;
        private string _url;
        /// <summary>
        /// Starts as InProgress, so the view shows progress until OnPageLoaded or OnError runs.
        /// </summary>
        private CheckoutWebViewModel.VisualState _state = CheckoutWebViewModel.VisualState.InProgress;
        private string _errorTitle = "Ошибка";
        private string _errorMessage = "Упс";
        private string _errorButtonTitle = "Повторить";
        private UICommand<string> _openSystemBrowserCommand = new UICommand<string>();
        private UICommand<string> _openThirdPartyAppCommand = new UICommand<string>();

        public UICommand<CheckoutOrderNotPaidViewModel.Parameter> OpenOrderNotPaidCommand { get; } = new UICommand<CheckoutOrderNotPaidViewModel.Parameter>();

        public UICommand OnBackCommand { get; } = new UICommand();

        public override bool TabBarVisible
        {
            get => this._tabBarVisible;
            protected set
            {
                if (this._tabBarVisible == value)
                    return;
                this._tabBarVisible = value;
                this.RaisePropertyChanged(nameof (TabBarVisible));
            }
        }

        public string Title
        {
            get => this._title;
            private set
            {
                // The comparison ignores case, so a new value that differs only in letter case is
                // neither stored nor announced.
                if (string.Equals(this._title, value, StringComparison.InvariantCultureIgnoreCase))
                    return;
                this._title = value;
                this.RaisePropertyChanged(nameof (Title));
            }
        }

        public string Url
        {
            get => this._url;
            private set
            {
                // Because the check ignores case, a URL that differs from the current one only in
                // letter case does not change Url or raise PropertyChanged.
                if (string.Equals(this._url, value, StringComparison.InvariantCultureIgnoreCase))
                    return;
                this._url = value;
                this.RaisePropertyChanged(nameof (Url));
            }
        }

        public CheckoutWebViewModel.VisualState State
        {
            get => this._state;
            private set
            {
                if (this._state == value)
                    return;
                this._state = value;
                this.RaisePropertyChanged(nameof (State));
            }
        }

        public string ErrorTitle
        {
            get => this._errorTitle;
            private set
            {
                if (string.Equals(this._errorTitle, value, StringComparison.InvariantCultureIgnoreCase))
                    return;
                this._errorTitle = value;
                this.RaisePropertyChanged(nameof (ErrorTitle));
            }
        }

        public string ErrorMessage
        {
            get => this._errorMessage;
            private set
            {
                if (string.Equals(this._errorMessage, value, StringComparison.InvariantCultureIgnoreCase))
                    return;
                this._errorMessage = value;
                this.RaisePropertyChanged(nameof (ErrorMessage));
            }
        }

        public string ErrorButtonTitle
        {
            get => this._errorButtonTitle;
            private set
            {
                if (string.Equals(this._errorButtonTitle, value, StringComparison.InvariantCultureIgnoreCase))
                    return;
                this._errorButtonTitle = value;
                this.RaisePropertyChanged(nameof (ErrorButtonTitle));
            }
        }

        public IObservable<CheckoutSuccessViewModel.Parameter> SuccessfulPaymentCommand
        {
            get => Lanmerio.Common.Extensions.RxExtensions.Debounce<CheckoutSuccessViewModel.Parameter>(this._successfulPaymentSubject, 300);
        }

        public IObservable<Unit> ReturnToCheckoutCommand
        {
            get => Lanmerio.Common.Extensions.RxExtensions.Debounce<Unit>(this._returnToCheckoutSubject, 300);
        }

        public IObservable<Unit> ReturnToCartCommand
        {
            get => Lanmerio.Common.Extensions.RxExtensions.Debounce<Unit>(this._returnToCartSubject, 300);
        }

        public IObservable<Unit> ReloadCommand
        {
            get => Lanmerio.Common.Extensions.RxExtensions.Debounce<Unit>(this._reloadSubject, 300);
        }

        public UICommand<string> OpenSystemBrowserCommand
        {
            get => this._openSystemBrowserCommand;
            private set
            {
                if (object.Equals(this._openSystemBrowserCommand, value))
                    return;
                this._openSystemBrowserCommand = value;
                this.RaisePropertyChanged(nameof (OpenSystemBrowserCommand));
            }
        }

        public UICommand<string> OpenThirdPartyAppCommand
        {
            get => this._openThirdPartyAppCommand;
            private set
            {
                if (object.Equals(this._openThirdPartyAppCommand, value))
                    return;
                this._openThirdPartyAppCommand = value;
                this.RaisePropertyChanged(nameof (OpenThirdPartyAppCommand));
            }
        }

        public CheckoutWebViewModel(
          CheckoutWebViewModel.Parameter parameter,
          CheckoutService checkoutService,
          ILogService logService,
          IEcomContext ecomContext,
          IInfoMessageService infoMessageService,
          IAppAvailabilityService appAvailabilityService,
          IUserContext userContext)
        {
            this._parameter = parameter;
            this._checkoutService = checkoutService;
            this._logService = logService;
            this._ecomContext = ecomContext;
            this._infoMessageService = infoMessageService;
            this._appAvailabilityService = appAvailabilityService;
            this._userContext = userContext;
            // Goes through the setter, so the initial address also raises PropertyChanged for Url.
            this.Url = parameter.Url;
        }

        public override async Task Start()
        {
            // PerformDebouncingTask turns each URL pushed into _redirectToResult into a call to
            // OnRedirectToReturnUrl. The subscription is tied to CloseDisposable, so it ends when
            // the screen closes.
            Lanmerio.Common.Extensions.RxExtensions.AddTo<IDisposable>(Lanmerio.Common.Extensions.RxTaskExtensions.PerformDebouncingTask(this._redirectToResult, this.OnRedirectToReturnUrl, null).Subscribe(), this.CloseDisposable);
            Lanmerio.Common.Extensions.RxExtensions.AddTo<IDisposable>(Lanmerio.Common.Extensions.RxTaskExtensions.PerformDebouncingTask(this._mirPayNotFoundSubject, this.OnMirPayNotFound, null).Subscribe(), this.CloseDisposable);
            // The back command reports every order in the parameter as unpaid, not a single order.
            Lanmerio.Common.Extensions.RxExtensions.AddTo<IDisposable>(this.OnBackCommand.Subscribe<Unit>(_ => this.OnPaymentFailure(this._parameter.OrderIds)), this.CloseDisposable);
            await base.Start();
        }

        /// <summary>
        /// Returns true when the app handles the URL itself, and false to let the web view load it.
        /// The rules are checked in order: ignore list, Mir Pay host, system-browser list, return
        /// substring, failure substring. For example, a URL containing both the Mir Pay host and a
        /// return substring is treated only as Mir Pay.
        /// </summary>
        public bool OnPageLoading(string url)
        {
            this._logService.LogInfo(nameof (CheckoutWebViewModel), "OnPageLoading: " + url, LogType.UserAction, SystemType.MobileApp);
            if (this._urlsToIgnore.Any<string>(url.Contains))
                return true;
            if (url.Contains(this._mirPayHost))
            {
                // When the app is available, the URL is handed to OpenThirdPartyAppCommand.
                // Otherwise the debounced OnMirPayNotFound handler shows a dialog and then signals
                // a return to checkout.
                if (this._appAvailabilityService.MirPayAvailable)
                    this.OpenThirdPartyAppCommand.Trigger(url);
                else
                    this._mirPayNotFoundSubject.OnNext(Unit.Default);
                return true;
            }
            if (this._urlsToOpenSystemBrowser.Any<string>(url.Contains))
            {
                this.OpenSystemBrowserCommand.Trigger(url);
                return true;
            }
            // State is set to InProgress only for URLs that reach this point, so ignored, Mir Pay
            // and system-browser URLs keep the current state.
            this.State = CheckoutWebViewModel.VisualState.InProgress;
            try
            {
                if (url.Contains(this._parameter.ReturnUrlSubstring))
                {
                    // The return URL isn't handled inline. It is queued through the subject, so
                    // OnRedirectToReturnUrl runs asynchronously through the debouncing pipeline
                    // set up in Start.
                    this._redirectToResult.OnNext(url);
                    return true;
                }
                if (url.Contains(this._parameter.FailureUrlSubstring))
                {
                    this.OnRedirectToFailureUrl(url);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Reads orderId from the query string. For example, "...?orderId=42" yields "42", while a
        /// URL with no orderId gives null and only an error is logged. With an id, it awaits
        /// OrderData and logs at Info or Error depending on IsSuccess. In every case it then emits
        /// PaymentCompleted with the parameter's OrderIds, not with the parsed id.
        /// </summary>
        private async Task OnRedirectToReturnUrl(string url)
        {
            this.State = CheckoutWebViewModel.VisualState.InProgress;
            string orderId = HttpUtility.ParseQueryString(new Uri(url).Query)["orderId"];
            if (string.IsNullOrEmpty(orderId))
                this._logService.LogError("CheckoutWebViewModel", "Пустой orderId в " + url, LogType.ApiRequest, SystemType.ECom);
            else
                this._logService.Log("CheckoutWebViewModel", string.Format("Результат оплаты заказа: {0}", CheckoutSuccessType.PaymentCompleted), (await this._checkoutService.OrderData(orderId)).IsSuccess ? LogLevel.Info : LogLevel.Error, LogType.ApiRequest, SystemType.ECom);
            this._successfulPaymentSubject.OnNext(new CheckoutSuccessViewModel.Parameter(CheckoutSuccessType.PaymentCompleted, this._parameter.OrderIds, PaymentType.NotDefined));
        }

        /// <summary>
        /// Waits for the user to close the dialog before emitting the return-to-checkout signal, so
        /// navigation happens only after the dialog is dismissed.
        /// </summary>
        private async Task OnMirPayNotFound()
        {
            await this._infoMessageService.ShowDialogAsync("Ошибка!", "Необходимо установить приложение Mir Pay.", AlertButtons.Close);
            this._returnToCheckoutSubject.OnNext(Unit.Default);
        }

        /// <summary>
        /// Without an orderId the user goes back to the cart. With one, only that single order is
        /// passed to the not-paid screen.
        /// </summary>
        private void OnRedirectToFailureUrl(string url)
        {
            string orderId = HttpUtility.ParseQueryString(new Uri(url).Query)["orderId"];
            if (string.IsNullOrEmpty(orderId))
            {
                this._logService.LogError("CheckoutWebViewModel", "Пустой orderId в " + url, LogType.ApiRequest, SystemType.ECom);
                this._returnToCartSubject.OnNext(Unit.Default);
            }
            else
                this.OnPaymentFailure(orderId);
        }

        private void OnPaymentFailure(params string[] orderIds)
        {
            this.OpenOrderNotPaidCommand.Trigger(new CheckoutOrderNotPaidViewModel.Parameter(orderIds));
        }

        /// <summary>
        /// Ignored URLs and return URLs keep the progress state, so the page behind the return
        /// redirect never replaces the progress view while the result is being handled.
        /// </summary>
        public void OnPageLoaded(string url)
        {
            this._logService.LogInfo(nameof (CheckoutWebViewModel), "OnPageLoaded: " + url, LogType.UserAction, SystemType.MobileApp);
            if (this._urlsToIgnore.Any<string>(url.Contains) || url.Contains(this._parameter.ReturnUrlSubstring))
                return;
            this.State = CheckoutWebViewModel.VisualState.Default;
        }

        /// <summary>
        /// The raw error text becomes ErrorMessage, and the defaults for ErrorTitle and
        /// ErrorButtonTitle stay as they are.
        /// </summary>
        public void OnError(string error)
        {
            this.State = CheckoutWebViewModel.VisualState.Error;
            this.ErrorMessage = error;
            this._logService.LogError(nameof (CheckoutWebViewModel), "WebView Http Error " + error, LogType.UserAction, SystemType.ECom);
        }

        /// <summary>
        /// Emits the reload signal first, then shows the content state. The next OnPageLoading for
        /// a normally loaded URL sets InProgress again.
        /// </summary>
        public void Retry()
        {
            this._reloadSubject.OnNext(Unit.Default);
            this.State = CheckoutWebViewModel.VisualState.Default;
        }

        /// <summary>
        /// Every request to leave this screen gets Impossible, so exiting depends on the commands
        /// and signals above.
        /// </summary>
        public override NavigationPossibilityType OnNavigateFrom() => NavigationPossibilityType.Impossible;

        /// <summary>
        /// Content and Progress are aliases with the same values as Default and InProgress, so the
        /// two names compare equal.
        /// </summary>
        public enum VisualState
        {
            Default,
            InProgress,
            Error,
            Content = Default,
            Progress = InProgress,
        }

        public class Parameter
        {
            public string Url { get; }

            public string ReturnUrlSubstring { get; }

            public string FailureUrlSubstring { get; }

            public string[] OrderIds { get; }

            /// <summary>
            /// OrderIds is a params array, so callers can pass any number of ids, including none,
            /// which leaves an empty array.
            /// </summary>
            public Parameter(
              string url,
              string returnUrlSubstring,
              string failureUrlSubstring,
              params string[] orderIds)
            {
                this.Url = url;
                this.ReturnUrlSubstring = returnUrlSubstring;
                this.FailureUrlSubstring = failureUrlSubstring;
                this.OrderIds = orderIds;
            }
        }
    }
}
