/*
 * Backs the notification settings screen. On each resume it reloads the channel list from the
 * subscriptions service and reads whether the device allows notifications. Each switch toggle is
 * pushed into a subject, debounced per channel, and then saved through the subscription update use
 * case, which moves State through InProgress, Default and Error. After a successful subscription
 * to the push channel, it registers the user with the push token service. If device notifications
 * are off, it asks whether to open the phone settings and fires NavigateToSettingsCommand when the
 * user agrees.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Analytics.Loymax;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.Profile;

public class SubscriptionsViewModel : ScreenViewModel
{
	public enum VisualState
	{
		Default,
		InProgress,
		Error,
		/// <summary>
		/// List and Loading are aliases with the same values as Default and InProgress, so either
		/// name compares equal to State.
		/// </summary>
		List = Default,
		Loading = InProgress
	}

	private readonly IInfoMessageService _infoMessageService;

	private readonly SubscriptionUpdateUseCase _subscriptionUpdateUseCase;

	private readonly IDeviceService _deviceService;

	private readonly SubscriptionsService _subscriptionsService;

	private readonly LoymaxPushTokenService _loymaxPushTokenService;

	private VisualState _state;

	private string _errorTitle = string.Empty;

	private string _errorMessage = string.Empty;

	private string SettingsDialogTitle => "Включите уведомления в настройках телефона";

	private string SettingsDialogText => "И вы сможете получать полезные push-уведомления";

	private string SettingsButton => "Настройки";

	private string CancelButton => "Отмена";

	public UICommand NavigateToSettingsCommand { get; } = new UICommand();

	public string ScreenTitle => "Настройка уведомлений";

	public string Title => "Рекламные рассылки";

	public string Subtitle => "Получайте актуальную информацию об акциях, скидках и персональных предложениях";

	public VisualState State
	{
		get
		{
			return _state;
		}
		private set
		{
			// The setters of State, the error texts and NotificationsEnabled raise a change
			// notification only when the value actually differs.
			if (_state != value)
			{
				_state = value;
				RaisePropertyChanged("State");
			}
		}
	}

	public string ErrorTitle
	{
		get
		{
			return _errorTitle;
		}
		private set
		{
			if (!string.Equals(_errorTitle, value))
			{
				_errorTitle = value;
				RaisePropertyChanged("ErrorTitle");
			}
		}
	}

	public string ErrorMessage
	{
		get
		{
			return _errorMessage;
		}
		private set
		{
			if (!string.Equals(_errorMessage, value))
			{
				_errorMessage = value;
				RaisePropertyChanged("ErrorMessage");
			}
		}
	}

	public string ErrorButtonText => "Повторить";

	public bool IsLocked { get; }

	/// <summary>
	/// Holds every channel model from the service, including any hidden from the list. It is
	/// refilled on each resume and passed to the update use case, which hands it to the analytics
	/// call.
	/// </summary>
	private readonly List<SubscriptionCommunicationModel> _availableSubscriptions = new List<SubscriptionCommunicationModel>();

	/// <summary>
	/// Carries each toggle as the item and its new switch value. OnSwitchSubscription feeds it, and
	/// the pipeline set up in the constructor consumes it.
	/// </summary>
	private readonly Subject<(SubscriptionItemViewModel Item, bool IsSubscribded)> _onSubscriptionChanged = new Subject<(SubscriptionItemViewModel, bool)>();

	private bool _notificationsEnabled;

	public bool NotificationsEnabled
	{
		get
		{
			return _notificationsEnabled;
		}
		private set
		{
			if (_notificationsEnabled != value)
			{
				_notificationsEnabled = value;
				RaisePropertyChanged("NotificationsEnabled");
			}
		}
	}

	private ObservableRangeCollection<SubscriptionItemViewModel> _subscriptions = new ObservableRangeCollection<SubscriptionItemViewModel>();

	public ObservableRangeCollection<SubscriptionItemViewModel> Subscriptions
	{
		get
		{
			return _subscriptions;
		}
		set
		{
			if (!object.Equals(_subscriptions, value))
			{
				_subscriptions = value;
				RaisePropertyChanged("Subscriptions");
			}
		}
	}

	public SubscriptionsViewModel(IInfoMessageService infoMessageService, SubscriptionUpdateUseCase subscriptionUpdateUseCase, IDeviceService deviceService, SubscriptionsService subscriptionsService, LoymaxPushTokenService loymaxPushTokenService)
	{
		_infoMessageService = infoMessageService;
		_subscriptionUpdateUseCase = subscriptionUpdateUseCase;
		_deviceService = deviceService;
		_subscriptionsService = subscriptionsService;
		_loymaxPushTokenService = loymaxPushTokenService;
		// Switch changes are debounced by 1000 per channel before saving, so a rapid run of toggles
		// on one channel ends in one save for its last change only, not one per tap. Saves of different
		// channels run one after another, none dropped. The subscription is tied to
		// CloseDisposable and stops when the screen closes.
		_onSubscriptionChanged.GroupBy(data => data.Item.CommType.Title).SelectMany(group => group.Debounce(1000)).PerformTask((Func<(SubscriptionItemViewModel, bool), Task>)(data => OnChanged(data.Item1, data.Item2))).Subscribe().AddTo(CloseDisposable);
	}

	public override async Task OnResumed()
	{
		await base.OnResumed();
		// The list is filled before the notification check is awaited, so it shows even while that
		// check is still pending.
		LoadSubscriptions();
		NotificationsEnabled = await _deviceService.NotificationsEnabled();
		AppAnalytics.Firebase.Screen("auth_notifications");
	}

	public void OnRetry()
	{
		// Retry only leaves the error state; it neither reloads the list nor repeats the failed
		// save.
		State = VisualState.Default;
	}

	public void OnSwitchSubscription(SubscriptionItemViewModel item, bool isSubscribed)
	{
		_onSubscriptionChanged.OnNext((item, isSubscribed));
	}

	private void LoadSubscriptions()
	{
		// Clearing first keeps repeated resumes from adding the same models again.
		_availableSubscriptions.Clear();
		IEnumerable<SubscriptionCommunicationModel> collection = _subscriptionsService.GetSubscriptionsModels();
		_availableSubscriptions.AddRange(collection);
		// The email_polls channel is left out of the shown list but stays in the available models.
		Subscriptions.ReplaceRange(from x in _subscriptionsService.GetSubscriptionsViewModels()
			where !x.CommType.Title.Equals("email_polls")
			select x);
	}

	private async Task OnChanged(SubscriptionItemViewModel item, bool isSubscribed)
	{
		AppAnalytics.Firebase.ButtonClick("auth_my_info_tap_on_checkbox_notifications");
		AppAnalytics.Firebase.ButtonClick(isSubscribed ? "auth_notifications_turn_on" : "auth_notifications_turn_off");
		State = VisualState.InProgress;
		Result<Unit, Lanmerio.Common.Base.Errors.Domain.DomainError> result = await _subscriptionUpdateUseCase.UpdateSubscription(item, _availableSubscriptions, isSubscribed);
		// State returns to Default before the result is checked, so a failure passes through
		// Default on its way to Error.
		State = VisualState.Default;
		if (result.IsFailure)
		{
			State = VisualState.Error;
			ErrorTitle = "Упс! Что-то пошло не так.";
			ErrorMessage = "Небольшие технические проблемы,\nпопробуйте обновить экран.";
		}
		else if (item.CommType.Title == "mobile_push" && isSubscribed)
		{
			_loymaxPushTokenService.RegisterUserInLoymaxOnSubscriptionChange();
			// The permission dialog appears only when device notifications are off, and the
			// settings command fires only if the user picks the settings button.
			if (!(await _deviceService.NotificationsEnabled()) && await AskUserAboutNotificationPermission(item))
			{
				NavigateToSettingsCommand.Trigger();
			}
		}
	}

	private async Task<bool> AskUserAboutNotificationPermission(SubscriptionItemViewModel item)
	{
		AlertButton result = await _infoMessageService.ShowDialogAsync(SettingsDialogTitle, SettingsDialogText, new AlertButton
		{
			Title = CancelButton,
			Type = ActionType.Negative
		}, new AlertButton
		{
			Title = SettingsButton,
			Type = ActionType.Positive
		});
		// A null dialog result counts as declining.
		return result?.Type == ActionType.Positive;
	}
}
