/*
 * Drives an add-card screen in which a web page collects the card. Start requests a token page URL
 * from the card service and publishes it through LoadTokenUrlCommand for the view to open. The
 * view then reports navigation through OnPageLoading, OnPageLoaded and OnError, which move State
 * between InProgress, Default and Error. When a page whose URL contains the callback address
 * starts loading, an analytics event is sent and GoBackCommand emits so the view can close. Retry
 * reruns the URL request after a failure.
 */
#nullable disable
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Navigation;

using AsyncAwaitBestPractices;

using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Lanmerio.Common.Profile.UserCards
{
    [RequiresAuthorization]
    public class UserCardsAddViewModel : ScreenViewModel
    {
        /// <summary>
        /// Built once from the current environment's base URL plus "/createTokenFinish"; it is sent
        /// as the request's callback and matched by substring against each page URL.
        /// </summary>
        private readonly string _callbackUrl;
        /// <summary>
        /// URLs containing any of these substrings are skipped by both page handlers, so such loads
        /// never change State.
        /// </summary>
        private readonly string[] _urlsToIgnore = new[] { "favicon" };
        private readonly DefaultErrorTranslator _errorTranslator;
        private readonly Subject<string> _onLoadTokenUrl = new();
        private readonly Subject<Unit> _onBack = new();
        private readonly IUserCardsService _userCardsService;
        private VisualState _state = VisualState.Default;
        private string _screenTitle = "Новая карта";
        private string _errorMessage = "";
        private string _errorHint = "";
        private string _errorButtonText = "Повторить";

        public UserCardsAddViewModel(
            IUserCardsService userCardsService,
            DefaultErrorTranslator defaultErrorTranslator,
            CheckoutPaymentSuccessUrlProvider urlProvider,
            IEnvironmentManager environmentManager
        )
        {
            _userCardsService = userCardsService;
            _errorTranslator = defaultErrorTranslator;

            _callbackUrl = urlProvider.BaseUrlForEnvironment(environmentManager.CurrentEnvironment) + "/createTokenFinish";
        }

        public VisualState State
        {
            get => _state;
            private set
            {
                if (_state == value) return;
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }
        public string ScreenTitle
        {
            get => _screenTitle;
            private set
            {
                if (_screenTitle == value) return;
                _screenTitle = value;
                RaisePropertyChanged(nameof(ScreenTitle));
            }
        } 
        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                if (_errorMessage == value) return;
                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }
        public string ErrorHint
        {
            get => _errorHint;
            private set
            {
                if (_errorHint == value) return;
                _errorHint = value;
                RaisePropertyChanged(nameof(ErrorHint));
            }
        }
        public string ErrorButtonText 
        {
            get => _errorButtonText; 
            private set
            {
                if (_errorButtonText == value) return;
                _errorButtonText = value;
                RaisePropertyChanged(nameof(ErrorButtonText));
            }
        }

        public IObservable<string> LoadTokenUrlCommand => _onLoadTokenUrl;
        /// <summary>
        /// Back requests pass through Debounce(300), so several callback hits close together reach
        /// the view as a single emission.
        /// </summary>
        public IObservable<Unit> GoBackCommand => _onBack.Debounce(300);

        public override async Task Start()
        {
            await base.Start();
            await LoadTokenUrl();
        }
        /// <summary>
        /// Ignored URLs return true without touching State. Any other URL first sets InProgress,
        /// and only URLs containing the callback address also return true after logging the event
        /// and requesting back. Exceptions in that branch are swallowed, and the method falls
        /// through to false.
        /// </summary>
        public bool OnPageLoading(string url)
        {
            if (_urlsToIgnore.Any(url.Contains)) return true;

            State = VisualState.InProgress;

            try
            {
                if (url.Contains(_callbackUrl))
                {
                    AppAnalytics.Firebase.ButtonClick("auth_my_cards_add_card_tap_on_save_card", null);
                    OnRedirectToCallbackUrl();
                    return true;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return false;
        }
        public void OnRedirectToCallbackUrl()
        {
            _onBack.OnNext(Unit.Default);
        }
        /// <summary>
        /// Resets State to Default unless the URL is ignored or is the callback, so the screen
        /// keeps showing progress while it closes.
        /// </summary>
        public void OnPageLoaded(string url)
        {
            if (_urlsToIgnore.Any(url.Contains) || url.Contains(_callbackUrl))
                return;

            State = VisualState.Default;
        }

        /// <summary>
        /// Shows the given text as the title and clears any hint left by an earlier translated
        /// failure.
        /// </summary>
        public void OnError(string error)
        {
            State = VisualState.Error;
            ErrorMessage = error;
            ErrorHint = "";
        }
        /// <summary>
        /// Not awaited; exceptions go to SafeFireAndForget's handling instead of to the caller.
        /// </summary>
        public void Retry()
        {
            LoadTokenUrl().SafeFireAndForget();
        }

        private async Task LoadTokenUrl()
        {
            // On success State stays InProgress; it returns to Default only once the opened page
            // reports OnPageLoaded.
            State = VisualState.InProgress;

            var result = await _userCardsService.AddCardUrl(_callbackUrl);

            if (result.IsFailure)
            {
                // The texts are set before State, so they are already in place when the error
                // state is raised.
                var (title, hint) = _errorTranslator.Translate(result.Error);
                ErrorMessage = title;
                ErrorHint = hint;
                State = VisualState.Error;
                return;
            }

            _onLoadTokenUrl.OnNext(result.Value);
        }
    }
}
