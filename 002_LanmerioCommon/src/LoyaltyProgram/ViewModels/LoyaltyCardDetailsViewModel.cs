/*
 * Backs the loyalty card details screen: it reads the card from the user context, shows its
 * formatted number and QR code, and exposes fixed texts for the rules and support blocks. On
 * resume it asks the wallet manager whether the QR can be added, then loads the card through the
 * loyalty card manager to fill the QR code. Button handlers log analytics, then either act
 * directly (support call, wallet save) or push a value into a subject whose debounced stream the
 * view subscribes to for navigation. Change notifications are raised by hand, including for
 * computed properties that depend on the card status or the wallet flag.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cashback.Wallet;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Feedback;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels
{
	public class LoyaltyCardDetailsViewModel : ScreenViewModel
	{
		private const int RefreshQrIntervalMs = 180000;

		private readonly INavigationService _navigationService;

		private readonly ILoyaltyCardManager _loyaltyCardManager;

		private readonly IUserContext _userContext;

		private readonly ILogService _logService;

		private readonly IWalletManager _walletManager;

		private readonly IInfoMessageService _infoMessageService;

		private readonly IFeedbackContactsProvider _feedbackContactsProvider;

		private CancellationTokenSource? _cts;

		private System.Timers.Timer? _timer;

		private bool _saveToWalletEnabled;

		/// <summary>
		/// Navigation and close requests are pushed into these subjects and reach the outside only
		/// through the Debounce(300) command streams below.
		/// </summary>
		private readonly Subject<Unit> _navigateToCantScan = new Subject<Unit>();

		private readonly Subject<Unit> _navigateToCardBlockOptions = new Subject<Unit>();

		private readonly Subject<InfoPageViewModel.Parameter> _navigateToLoyaltyRules = new Subject<InfoPageViewModel.Parameter>();

		private readonly Subject<Unit> _close = new Subject<Unit>();

		/// <summary>
		/// Set to InProgress only while a wallet save is awaited; the setter raises a notification
		/// only when the value actually changes.
		/// </summary>
		private VisualState _state = VisualState.Default;

		private string qrCode;

		private bool notInternetConnectionVisible;

		public IObservable<Unit> NavigateToCantScanCommand => _navigateToCantScan.Debounce(300);

		public IObservable<Unit> NavigateToCardBlockOptionsCommand => _navigateToCardBlockOptions.Debounce(300);

		public IObservable<InfoPageViewModel.Parameter> NavigateToLoyaltyRulesCommand => _navigateToLoyaltyRules.Debounce(300);

		public IObservable<Unit> CloseCommand => _close.Debounce(300);

		public VisualState State
		{
			get
			{
				return _state;
			}
			private set
			{
				if (_state != value)
				{
					_state = value;
					RaisePropertyChanged("State");
				}
			}
		}

		public string ScreenTitle => "Подробнее о карте ТОРГМИР";

		public string CardNumberLabel
		{
			get
			{
				// IsCardBlocked reads the card from the user context on every call, so this label
				// changes on screen only when its notification is raised, as in
				// OnBlockCardSelected.
				if (!IsCardBlocked)
				{
					return "Номер вашей карты";
				}
				return "Карта заблокирована";
			}
		}

		/// <summary>
		/// With a null card or card number the null-conditional chain yields null, and the
		/// concatenation leaves just the "№ " prefix.
		/// </summary>
		public string CardNumber => "№ " + LoyaltyCard?.CardNumber?.GetCardNumberFormatted();

		public string QrCode
		{
			get
			{
				return qrCode;
			}
			private set
			{
				// The comparison is ordinal, and null differs from an empty string, so the first
				// assignment of an empty string still raises a notification.
				if (!string.Equals(qrCode, value, StringComparison.Ordinal))
				{
					qrCode = value;
					RaisePropertyChanged("QrCode");
				}
			}
		}

		public string BlockCardLabel => "Заблокировать карту";

		/// <summary>
		/// A null card gives false, because null never equals Blocked.
		/// </summary>
		public bool IsCardBlocked => LoyaltyCard?.CardStatus == LoyaltyCardStatus.Blocked;

		public bool IsNotInternetConnectionVisible
		{
			get
			{
				return notInternetConnectionVisible;
			}
			private set
			{
				if (notInternetConnectionVisible != value)
				{
					notInternetConnectionVisible = value;
					// SaveToWalletEnabled reads this flag, so its notification is raised
					// alongside.
					RaisePropertyChanged("SaveToWalletEnabled");
					RaisePropertyChanged("IsNotInternetConnectionVisible");
				}
			}
		}

		public string CallCenterPhone => _feedbackContactsProvider.Phone.GetPhoneNumberFormatted(addPlus: true, short8: false);

		public string CallCenterDescription => "Телефон контактного центра ТОРГМИР\nКруглосуточно, бесплатно по России";

		public string CantScanQrTitle => "Не считывается карта лояльности?";

		public string CantScanQrDescription => "Свяжитесь с нами удобным способом и сообщите о проблеме";

		public string PointsIncomeRulesTitle => "Получайте кешбэк баллами";

		public string PointsIncomeRules => "- Возвращаем баллами до 70% от стоимости товаров со специальными ценниками\n\n- Начисляем эксклюзивные 5% за товары с фирменной птичкой ТОРГМИР красного и золотого цвета";

		public string PointsSpendingRulesTitle => "Тратьте баллы";

		public string PointsSpendingRules => "- Оплачивайте до 99% стоимости покупок баллами\n\n- 1 балл = 1 рубль";

		public string LoyaltyProgramRulesLabel => "Правила программы Лояльности";

		public string CardIsBlockedLabel => "Карта заблокирована";

		public bool SaveToWalletEnabled
		{
			get
			{
				// For example: the wallet allows adding, the card is not blocked and the
				// connection banner is hidden, so the result is true; a blocked card gives false
				// whatever the wallet says.
				if (_saveToWalletEnabled && !IsCardBlocked)
				{
					return !IsNotInternetConnectionVisible;
				}
				return false;
			}
		}

		protected override string ScreenName => "loyalty_card_details";

		private LoyaltyCardEntity? LoyaltyCard => _userContext.LoyaltyCard;

		public LoyaltyCardDetailsViewModel(INavigationService navigationService, IUserContext userContext, ILoyaltyCardManager loyaltyCardManager, ILogService logService, IWalletManager walletManager, IInfoMessageService infoMessageService, IFeedbackContactsProvider feedbackContactsProvider)
		{
			_navigationService = navigationService;
			_userContext = userContext;
			_loyaltyCardManager = loyaltyCardManager;
			_logService = logService;
			_walletManager = walletManager;
			_infoMessageService = infoMessageService;
			_feedbackContactsProvider = feedbackContactsProvider;
		}

		public override async Task OnResumed()
		{
			await base.OnResumed();
			_logService.LogInfo("LoyaltyCardDetailsViewModel", "Открыт экран деталей карты лояльности", LogType.UserAction, SystemType.MobileApp);
			// The wallet flag is stored and announced before the card load, so the button state is
			// updated even when the load fails; on failure QrCode keeps its previous value.
			_saveToWalletEnabled = await _walletManager.CanAddLoyaltyQr();
			RaisePropertyChanged("SaveToWalletEnabled");
			Result<LoyaltyCardEntity, DomainError> obj = await _loyaltyCardManager.GetLoyaltyCard(CancellationToken.None, true, 15);
			if (obj.IsSuccess)
			{
				// A successful load with no QR sets an empty string, so the view never gets null
				// from this path.
				QrCode = obj.Value.QrCode ?? string.Empty;
			}
		}

		public async Task OnSaveToWalletClick()
		{
			// InProgress covers only the AddLoyaltyQr await; it returns to Default before the
			// result is checked.
			State = VisualState.InProgress;
			AppAnalytics.AppMetrica.AddLoyaltyCardToWallet();
			bool added = await _walletManager.AddLoyaltyQr();
			State = VisualState.Default;
			if (added)
			{
				// After a successful add the flag is re-queried from the wallet manager instead of
				// being set directly.
				bool canAddLoyaltyQr = await _walletManager.CanAddLoyaltyQr();
				_saveToWalletEnabled = canAddLoyaltyQr;
				RaisePropertyChanged("SaveToWalletEnabled");
			}
			else
			{
				// On failure only a snackbar is shown; the wallet flag keeps its earlier value.
				_infoMessageService.ShowSnackbar("Сохранение не удалось. Попробуйте снова", SnackbarImage.Error, 0);
			}
		}

		public void OnCallCenterButtonClick()
		{
			AppAnalytics.Firebase.ButtonClick("info_call", ScreenName);
			_navigationService.CallToLanmerioSupport();
		}

		public void OnCantScanQrButtonClick()
		{
			AppAnalytics.Firebase.ButtonClick("loyalty_card_cant_scan", ScreenName);
			_navigateToCantScan.OnNext(Unit.Default);
		}

		public void OnBlockCardSelected()
		{
			AppAnalytics.Firebase.ButtonClick("loyality_tap_on_block_card", ScreenName);
			// StartWith emits the current card at once, so the four dependent properties are
			// re-announced immediately and again on each later card change; the subscription is
			// added to CloseDisposable, and it is made before the navigation request so a block
			// done on the next screen is reflected here.
			_userContext.OnPropertyChanges((IUserContext x) => x.LoyaltyCard).StartWith(_userContext.LoyaltyCard).Subscribe(delegate
			{
				RaisePropertyChanged("IsCardBlocked");
				RaisePropertyChanged("CardIsBlockedLabel");
				RaisePropertyChanged("CardNumberLabel");
				RaisePropertyChanged("SaveToWalletEnabled");
			})
				.AddTo(CloseDisposable);
			_navigateToCardBlockOptions.OnNext(Unit.Default);
		}

		public void OnLoyaltyProgramRulesClickAsync()
		{
			// Sends a loyalty policy info page parameter through the rules stream; no navigation
			// happens here.
			_navigateToLoyaltyRules.OnNext(new InfoPageViewModel.Parameter(InfoType.LoyaltyPolicy));
		}

		public void OnClose()
		{
			// Only emits on the close stream; the subscriber performs the actual closing.
			_close.OnNext(Unit.Default);
		}
	}
}
