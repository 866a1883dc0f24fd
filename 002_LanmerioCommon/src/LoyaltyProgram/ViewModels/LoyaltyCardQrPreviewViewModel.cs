/*
 * Shows the user's loyalty card QR code, first from a cached card request and then, unless the
 * card is blocked, from a fresh request whose connection failure turns on a no-internet banner.
 * Start drives the loading, while OnResumed logs analytics and asks the wallet manager whether the
 * QR can be saved, which together with the banner flag decides SaveToWalletEnabled. The close and
 * advantages commands cancel the single CancellationTokenSource whose token both card requests
 * receive. All command subscriptions are tied to CloseDisposable.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cashback.Wallet;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;
using DryIoc;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels
{
    public class LoyaltyCardQrPreviewViewModel : ScreenViewModel
    {
        private readonly ILoyaltyCardManager _loyaltyCardManager;
        private readonly IUserContext _userContext;
        private readonly IWalletManager _walletManager;
        private readonly IInfoMessageService _infoMessageService;
        /// <summary>
        /// Created once in the constructor and never replaced, so after StopScreenProcesses cancels
        /// it, any later request from this instance gets an already cancelled token.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Wallet capability cached by OnResumed and read only through SaveToWalletEnabled.
        /// </summary>
        private bool _saveToWalletEnabled;
        private Parameter _parameter;

        public LoyaltyCardQrPreviewViewModel(
            IUserContext userContext,
            ILoyaltyCardManager loyaltyCardManager,
            IWalletManager walletManager,
            IInfoMessageService infoMessageService,
            Parameter parameter = null)
        {
            // A missing parameter is treated as opened from ErrorScreen, so OpenQrTapped in
            // OnResumed always has a source to report.
            _parameter = parameter ?? new Parameter(OpenedFrom.ErrorScreen);
            _userContext = userContext;
            _loyaltyCardManager = loyaltyCardManager;
            _walletManager = walletManager;
            _infoMessageService = infoMessageService;
            _cts = new CancellationTokenSource();
            // Read once at construction, so later changes to the profile are not reflected in the
            // advantages routing.
            IsEmployee = _userContext.Profile.IsLanmerioEmployee;

            CloseCommand.Subscribe(_ =>
            {
                StopScreenProcesses();
            }).AddTo(CloseDisposable);
            
            ShowAdvantagesCommand.Subscribe(_ =>
            {
                StopScreenProcesses();
                AppAnalytics.AppMetrica.TapLoyaltyOnDetails();
                // Employees are routed to OpenEmployeeDetailsCommand and everyone else to
                // OpenDetailsCommand; this class only triggers them, and their subscribers decide
                // what opens.
                if(IsEmployee) 
                    OpenEmployeeDetailsCommand.Trigger();
                else 
                    OpenDetailsCommand.Trigger();
            }).AddTo(CloseDisposable);

            // Taps go through PerformDebouncingTask into SaveToWallet, and the resulting
            // subscription is disposed with CloseDisposable.
            SaveToWalletCommand.PerformDebouncingTask(_ => SaveToWallet()).Subscribe().AddTo(CloseDisposable);
        }

        public UICommand CloseCommand { get; private set; } = new UICommand();
        public UICommand ShowAdvantagesCommand { get; private set; } = new UICommand();
        public UICommand SaveToWalletCommand { get; private set; } = new UICommand();
        public UICommand OpenDetailsCommand { get; private set; } = new UICommand();
        public UICommand OpenEmployeeDetailsCommand { get; private set; } = new UICommand();

        public string ScreenTitle => "Карта РОМАШКА";
        public string YourLoyaltyCard => "Ваша карта лояльности";
        public string CardAdvantages => "Преимущества вашей карты РОМАШКА >";
        private bool isNotInternetConnectionVisible;

        public bool IsNotInternetConnectionVisible
        {
            get => isNotInternetConnectionVisible;
            private set
            {
                if (isNotInternetConnectionVisible == value) return;
                isNotInternetConnectionVisible = value;
                // SaveToWalletEnabled depends on this flag, so it is re-raised with it.
                RaisePropertyChanged(nameof(SaveToWalletEnabled));
                RaisePropertyChanged();
            }
        }

        public string NoInternetConnectionTitle => "Отсутствует подключение к интернету";
        public string NoInternetConnectionDescription => "В данный момент списание баллов недоступно, но баллы за покупку будут начислены.";
        /// <summary>
        /// A null card gives false, so a missing card is not treated as blocked and LoadQrCode goes
        /// on to the fresh request.
        /// </summary>
        public bool IsCardBlocked => LoyaltyCard?.CardStatus == Enums.LoyaltyCardStatus.Blocked;
        public string CardIsBlockedText => "Карта заблокирована";
        public string YourCardNumber => "Номер вашей карты лояльности";
        /// <summary>
        /// Empty when the card or its number is missing.
        /// </summary>
        public string CardNumber => LoyaltyCard?.CardNumber?.GetCardNumberFormatted() ?? string.Empty;
        private string qrCode;

        public string QrCode
        {
            get => qrCode;
            private set
            {
                // Skips the notification when the fresh QR equals the cached one.
                if (string.Equals(qrCode, value)) return;
                qrCode = value;
                RaisePropertyChanged();
            }
        }

        public string CloseButtonText => "Закрыть";

        private VisualState state;

        public VisualState State
        {
            get => state;
            private set
            {
                if (state == value) return;
                state = value;
                RaisePropertyChanged();
            }
        }

        private bool isEmployee;

        public bool IsEmployee
        {
            get => isEmployee;
            private set
            {
                if (isEmployee == value) return;
                isEmployee = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// For example, if the wallet allows saving but the no-internet banner is shown, this is
        /// false.
        /// </summary>
        public bool SaveToWalletEnabled => _saveToWalletEnabled && !IsNotInternetConnectionVisible;
        
        
        /// <summary>
        /// Read from the user context on every access, so IsCardBlocked and CardNumber reflect the
        /// context, not the card returned by the QR requests.
        /// </summary>
        private Models.LoyaltyCardEntity LoyaltyCard => _userContext.LoyaltyCard;

        public override async Task Start()
        {
            await base.Start();
            await LoadQrCode();
        }

        public override async Task OnResumed()
        {
            await base.OnResumed();
            AppAnalytics.Firebase.Screen("loyalty_card_qr_preview");
            AppAnalytics.AppMetrica.OpenQrTapped(_parameter.From);
            // Re-queried on every resume, so the capability is refreshed whenever the screen comes
            // back.
            _saveToWalletEnabled = await _walletManager.CanAddLoyaltyQr();
            RaisePropertyChanged(nameof(SaveToWalletEnabled));
        }

        private async Task SaveToWallet()
        {
            // InProgress lasts only while AddLoyaltyQr is awaited; a false result resets to
            // Default and then shows the error snackbar.
            State = VisualState.InProgress;
            var result = await _walletManager.AddLoyaltyQr();
            State = VisualState.Default;
            if(!result)
                _infoMessageService.ShowSnackbar("Сохранение не удалось. Попробуйте снова", SnackbarImage.Error);
        }

        private async Task LoadQrCode()
        {
            // The cached result lets a QR appear before the network request; a blocked card stops
            // here with only the cached code.
            await LoadCachedQrCode();
            if (IsCardBlocked) return;
            await LoadFreshQrCode();
        }

        private async Task LoadCachedQrCode()
        {
            // The two requests differ only in their second and third arguments: false and 15 here,
            // true and 3 in LoadFreshQrCode.
            var result = await _loyaltyCardManager.GetLoyaltyCard(_cts.Token, false, 15);
            if (result.IsSuccess)
            {
                // A null QR becomes empty; a failed request leaves the current QrCode unchanged.
                QrCode = result.Value.QrCode ?? string.Empty;
            }
        }

        private async Task LoadFreshQrCode()
        {
            var result = await _loyaltyCardManager.GetLoyaltyCard(_cts.Token, true, 3);

            if (result.IsSuccess)
            {
                IsNotInternetConnectionVisible = false;
                RaisePropertyChanged(nameof(IsNotInternetConnectionVisible));
                RaisePropertyChanged(nameof(SaveToWalletEnabled));
                QrCode = result.Value.QrCode ?? string.Empty;
                return;
            }

            // Only a ConnectionError shows the banner; any other failure leaves both the banner
            // and the QR as they were.
            if (result.IsFailure && result.Error is ConnectionError)
            {
                IsNotInternetConnectionVisible = true;
                RaisePropertyChanged(nameof(IsNotInternetConnectionVisible));
                RaisePropertyChanged(nameof(SaveToWalletEnabled));
            }
        }

        private void StopScreenProcesses()
        {
            // Cancels the shared token without disposing the source.
            _cts.Cancel();
        }

        public enum VisualState
        {
            Default,
            InProgress
        }

        /// <summary>
        /// Carries only the opening source, which is used for the OpenQrTapped analytics event.
        /// </summary>
        public class Parameter
        {
            public readonly OpenedFrom From;

            public Parameter(OpenedFrom from)
            {
                From = from;
            }
        }
        /// <summary>
        /// Home and LoyaltyCardSection share the underlying values of HomeTab and LoyaltyTab, so
        /// each pair compares equal.
        /// </summary>
        public enum OpenedFrom
        {
            ErrorScreen,
            HomeTab,
            LoyaltyTab,
            Home = HomeTab,
            LoyaltyCardSection = LoyaltyTab
        }
    }
}
