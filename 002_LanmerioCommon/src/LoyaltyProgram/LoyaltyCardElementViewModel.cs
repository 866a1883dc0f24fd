/*
 * Holds the display state of a loyalty card element: the card code, points and e-points balances
 * split into whole and fractional parts, stamps, expiring points, delayed points and an employee
 * badge. Start fires LoadCommand, which runs Load through a debouncing task. Load then runs four
 * loaders at once, and each one awaits a manager call and writes its results into change-notifying
 * properties. Every setter returns early on an unchanged value, so the view is notified only when
 * something actually changes. Subscriptions are added to Disposables so that they end with the
 * element.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;
using Lanmerio.Common.LoyaltyProgram.ViewModels.NewLoyaltyCard;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.LoyaltyProgram
{
	public class LoyaltyCardElementViewModel : ElementViewModel
	{
		private readonly ILoyaltyManager _loyaltyManager;
		private readonly ILoyaltyCardManager _loyaltyCardManager;
		private readonly IUserContext _userContext;
		private readonly ILoginManager _loginManager;
		private readonly IAdminContext _adminContext;

		/// <summary>
		/// True once a non-blank code has been loaded; LoadCode recomputes it after every code
		/// refresh.
		/// </summary>
		private bool _codeAvailable;

		public bool CodeAvailable
		{
			get
			{
				return _codeAvailable;
			}
			private set
			{
				if (_codeAvailable == value) return;
				_codeAvailable = value;
				RaisePropertyChanged(nameof(CodeAvailable));
			}
		}

		private string _code = string.Empty;

		public string Code
		{
			get
			{
				return _code;
			}
			private set
			{
				// The comparison ignores case, so a new code that differs from the stored one only
				// in letter case is not stored and raises no notification.
				if (string.Equals(_code, value, StringComparison.OrdinalIgnoreCase)) return;
				_code = value;
				RaisePropertyChanged(nameof(Code));
			}
		}

		/// <summary>
		/// Starts true, so the points block is visible before any balance has loaded.
		/// </summary>
		private bool _pointsAvailable = true;

		public bool PointsAvailable
		{
			get
			{
				return _pointsAvailable;
			}
			private set
			{
				if (_pointsAvailable == value) return;
				_pointsAvailable = value;
				RaisePropertyChanged(nameof(PointsAvailable));
			}
		}

		private string _points = string.Empty;

		public string Points
		{
			get
			{
				return _points;
			}
			private set
			{
				if (string.Equals(_points, value, StringComparison.OrdinalIgnoreCase)) return;
				_points = value;
				RaisePropertyChanged(nameof(Points));
			}
		}

		/// <summary>
		/// Holds the two-digit fractional part of the points balance, shown next to Points.
		/// </summary>
		private string _pointDecimals = string.Empty;

		public string PointDecimals
		{
			get
			{
				return _pointDecimals;
			}
			private set
			{
				if (string.Equals(_pointDecimals, value, StringComparison.OrdinalIgnoreCase)) return;
				_pointDecimals = value;
				RaisePropertyChanged(nameof(PointDecimals));
			}
		}

		private bool _pointsBurningAvailable;

		public bool PointsBurningAvailable
		{
			get
			{
				return _pointsBurningAvailable;
			}
			private set
			{
				if (_pointsBurningAvailable == value) return;
				_pointsBurningAvailable = value;
				RaisePropertyChanged(nameof(PointsBurningAvailable));
			}
		}

		private string _pointsBurningText = string.Empty;

		public string PointsBurningText
		{
			get
			{
				return _pointsBurningText;
			}
			private set
			{
				if (string.Equals(_pointsBurningText, value, StringComparison.OrdinalIgnoreCase)) return;
				_pointsBurningText = value;
				RaisePropertyChanged(nameof(PointsBurningText));
			}
		}

		/// <summary>
		/// Starts true; LoadBalance later overwrites it from the loyalty config, which also
		/// defaults to true when the config is absent.
		/// </summary>
		private bool _ePointsAvailable = true;

		public bool EPointsAvailable
		{
			get
			{
				return _ePointsAvailable;
			}
			private set
			{
				if (_ePointsAvailable == value) return;
				_ePointsAvailable = value;
				RaisePropertyChanged(nameof(EPointsAvailable));
			}
		}

		private string _ePoints = string.Empty;

		public string EPoints
		{
			get
			{
				return _ePoints;
			}
			private set
			{
				if (string.Equals(_ePoints, value, StringComparison.OrdinalIgnoreCase)) return;
				_ePoints = value;
				RaisePropertyChanged(nameof(EPoints));
			}
		}

		private string _ePointDecimals = string.Empty;

		public string EPointDecimals
		{
			get
			{
				return _ePointDecimals;
			}
			private set
			{
				if (string.Equals(_ePointDecimals, value, StringComparison.OrdinalIgnoreCase)) return;
				_ePointDecimals = value;
				RaisePropertyChanged(nameof(EPointDecimals));
			}
		}

		private bool _delayedPointsAvailable;

		public bool DelayedPointsAvailable
		{
			get => _delayedPointsAvailable;
			private set
			{
				if (_delayedPointsAvailable == value) return;
				_delayedPointsAvailable = value;
				RaisePropertyChanged(nameof(DelayedPointsAvailable));
			}
		}

		private string _delayedPointsText = string.Empty;

		public string DelayedPointsText
		{
			get
			{
				return _delayedPointsText;
			}
			private set
			{
				if (string.Equals(_delayedPointsText, value, StringComparison.OrdinalIgnoreCase)) return;
				_delayedPointsText = value;
				RaisePropertyChanged(nameof(DelayedPointsText));
			}
		}

		private bool _marksAvailable;

		public bool MarksAvailable
		{
			get
			{
				return _marksAvailable;
			}
			private set
			{
				if (_marksAvailable == value) return;
				_marksAvailable = value;
				RaisePropertyChanged(nameof(MarksAvailable));
			}
		}

		private string _marks = string.Empty;

		public string Marks
		{
			get
			{
				return _marks;
			}
			private set
			{
				if (string.Equals(_marks, value, StringComparison.OrdinalIgnoreCase)) return;
				_marks = value;
				RaisePropertyChanged(nameof(Marks));
			}
		}

		private string _markDecimals = string.Empty;

		public string MarkDecimals
		{
			get
			{
				return _markDecimals;
			}
			private set
			{
				if (string.Equals(_markDecimals, value, StringComparison.OrdinalIgnoreCase)) return;
				_markDecimals = value;
				RaisePropertyChanged(nameof(MarkDecimals));
			}
		}

		/// <summary>
		/// Set only after a successful balance load, and only when the stamps config allows it,
		/// stamps are above zero and the informer text is non-empty.
		/// </summary>
		private bool _marksBurningAvailable = false;

		public bool MarksBurningAvailable
		{
			get => _marksBurningAvailable;
			private set
			{
				if (_marksBurningAvailable == value) return;
				_marksBurningAvailable = value;
				RaisePropertyChanged(nameof(MarksBurningAvailable));
			}
		}

		/// <summary>
		/// Both the text and the link are read from the live config on every get and raise no
		/// change notification; they fall back to empty when the config or its stamps section is
		/// null.
		/// </summary>
		public string MarksBurningText => _adminContext.AppConfig?.StampsConfig?.ExpirationInformerText ?? string.Empty;
		public string MarksBurningUrl => _adminContext.AppConfig?.StampsConfig?.ExpirationInformerLink ?? string.Empty;

		public string EmployeeText => "Сотрудник Северный Маркет";

		/// <summary>
		/// Assigned once in the constructor from the parent type and the user profile.
		/// </summary>
		private bool _isEmployee;

		public bool IsEmployee 
		{ 
			get => _isEmployee; 
			private set
			{
				if (_isEmployee == value) return;
				_isEmployee = value;
				RaisePropertyChanged(nameof(IsEmployee));
			} 
		}

		public string EmployeeInfoText => "Ваш персональный кешбэк 10%";

		/// <summary>
		/// Flipped by SwitchEmployeeInfoCommand on each trigger.
		/// </summary>
		private bool _employeeInfoVisible;

		public bool EmployeeInfoVisible 
		{ 
			get => _employeeInfoVisible; 
			private set
			{
				if (_employeeInfoVisible == value) return;
				_employeeInfoVisible = value;
				RaisePropertyChanged(nameof(EmployeeInfoVisible));
			}
		}

		/// <summary>
		/// Passed to the balance, expiration and delayed-points requests; a change affects only
		/// loads that start afterwards.
		/// </summary>
		private int _timeout = 15;

		public int Timeout
		{
			get
			{
				return _timeout;
			}
			set
			{
				if (_timeout == value) return;
				_timeout = value;
				RaisePropertyChanged(nameof(Timeout));
			}
		}

		/// <summary>
		/// Chooses which text LoadBurning writes into PointsBurningText, so it must be set before a
		/// load runs. Any value other than Burning or Balance leaves the text unchanged.
		/// </summary>
		private BalanceControlType _balanceControlType;

		public BalanceControlType BalanceControlType
		{
			get
			{
				return _balanceControlType;
			}
			set
			{
				if (_balanceControlType == value) return;
				_balanceControlType = value;
				RaisePropertyChanged(nameof(BalanceControlType));
			}
		}

		/// <summary>
		/// The single outward navigation command. OpenPointsCommand triggers it with a default
		/// parameter, and OpenDelayedPointsCommand triggers it with the DelayedPoints filter.
		/// </summary>
		public UICommand<MyPurchasesViewModel.Parameter> OpenPurchasesCommand { get; } = new UICommand<MyPurchasesViewModel.Parameter>();

		public UICommand OpenPointsCommand { get; } = new UICommand();

		public UICommand OpenCodeCommand { get; } = new UICommand();

		public UICommand OpenPointsBurningCommand { get; } = new UICommand();

		public UICommand OpenDelayedPointsCommand { get; } = new UICommand();

		public UICommand OpenStampsBurningCommand { get; } = new UICommand();

		public UICommand LoadCommand { get; } = new UICommand();

		public UICommand SwitchEmployeeInfoCommand { get; } = new UICommand();


		public LoyaltyCardElementViewModel(
			ScreenViewModel parentViewModel,
			ILoyaltyManager loyaltyManager,
			IUserContext userContext,
			ILoginManager loginManager,
			ILoyaltyCardManager loyaltyCardManager,
			IAdminContext adminContext)
			: base(parentViewModel)
		{
			_loyaltyManager = loyaltyManager;
			_userContext = userContext;
			_loginManager = loginManager;
			_loyaltyCardManager = loyaltyCardManager;
			_adminContext = adminContext;
			// The employee badge appears only when this element sits inside a LoyaltyTabViewModel
			// and the profile marks the user as an employee.
			IsEmployee = parentViewModel is LoyaltyTabViewModel && _userContext.Profile.IsLanmerioEmployee;

			// PerformDebouncingTask wraps Load, so rapid repeated triggers are collapsed by the
			// debounce rather than each starting its own full load.
			LoadCommand
				.PerformDebouncingTask(Load)
				.Subscribe()
				.AddTo(Disposables);

			// A code update from the card manager reloads only the code, with forceUpdate false.
			_loyaltyCardManager.CodeUpdatedCommand
				.PerformDebouncingTask(_ => LoadCode(false))
				.Subscribe()
				.AddTo(Disposables);
			
			SwitchEmployeeInfoCommand
				.Subscribe(_ => EmployeeInfoVisible = !EmployeeInfoVisible)
				.AddTo(Disposables);

			OpenPointsCommand.Subscribe(_ => OpenPurchasesCommand.Trigger(new MyPurchasesViewModel.Parameter()))
				.AddTo(Disposables);

			OpenDelayedPointsCommand.Subscribe(_ =>
					OpenPurchasesCommand.Trigger(
						new MyPurchasesViewModel.Parameter(QualifiedLoyaltyOperationType.DelayedPoints)))
				.AddTo(Disposables);
		}

		public override async Task Start()
		{
			await base.Start();

			// The trigger comes after base.Start has completed, so the first load happens once the
			// element has started.
			LoadCommand.Trigger();
		}

		/// <summary>
		/// The four loads run concurrently and write to separate properties. The returned task
		/// completes when all of them finish, and it faults if any of them throws.
		/// </summary>
		public Task Load()
		{
			return Task.WhenAll(
				LoadCode(),
				LoadBalance(),
				LoadBurning(),
				LoadDelayed());
		}
		
		private async Task LoadCode(bool forceUpdate = true)
		{
			var result = await _loyaltyCardManager.GetLoyaltyCard(CancellationToken.None, forceUpdate);
			// The code comes from the user context's card after the manager call. When the card or
			// its QR code is null, the previous code is kept.
			Code = _userContext.LoyaltyCard?.QrCode ?? Code;
			CodeAvailable = !string.IsNullOrWhiteSpace(Code);
		}
		
		private async Task LoadBalance()
		{
			var result = await _loyaltyManager.GetBalanceAsync(Timeout);
			// These two config flags are applied before the result is checked, so they hold even
			// when the balance request fails.
			EPointsAvailable = _adminContext.AppConfig?.LoyaltyConfig?.EPointsBalanceEnabled ?? true;
			MarksAvailable = _adminContext.AppConfig?.StampsConfig?.ShowStampsBalance ?? false;
			// On failure the values show "-" and the decimals are cleared. MarkDecimals and
			// MarksBurningAvailable keep their earlier values.
			if (result.IsFailure)
			{
				Points = "-";
				EPoints = "-";
				Marks = "-";
				PointDecimals = string.Empty;
				EPointDecimals = string.Empty;
				return;
			}
			// For example, a balance of 123.45 gives "123" from the int cast, and 0.45 × 100
			// formatted with "00" gives "45". The format rounds, so 0.456 becomes "46".
			Points = $"{(int)result.Value.PointsAmount:0}";
			PointDecimals = $"{(result.Value.PointsAmount % 1) * 100:00}";
			EPoints = $"{(int)result.Value.EPointsAmount:0}";
			EPointDecimals = $"{(result.Value.EPointsAmount % 1) * 100:00}";
			// Stamps are shown as whole numbers only, which is why MarkDecimals is emptied.
			Marks = $"{(int)result.Value.StampsAmount:0}";
			MarkDecimals = string.Empty;
			MarksBurningAvailable = _adminContext.AppConfig?.StampsConfig?.ShowStampsToCurrentUser == true && result.Value.StampsAmount > 0 && !string.IsNullOrEmpty(_adminContext.AppConfig?.StampsConfig?.ExpirationInformerText);
			
			// Statuses that need registration or a promo login, and a card closed for fraud, hand
			// control to the login manager's flows. All other statuses do nothing here.
			switch (result.Value.CardStatus)
			{
				case LoyaltyCardStatus.PromoLogin:
				case LoyaltyCardStatus.NeedRegistration:
					await _loginManager.ProceedLoyaltyRolloutCardOptions();
					break;
				case LoyaltyCardStatus.ClosedByFraud:
					await _loginManager.OpenCardBlocked();
					break;
			}
		}
		
		private async Task LoadBurning()
		{
			var result = await _loyaltyManager.GetExpirationPointsAndDate(Timeout);
			// The expiring-points block is visible exactly when the request succeeded.
			PointsBurningAvailable = result.IsSuccess;
			if (result.IsFailure) return;

			if (BalanceControlType == BalanceControlType.Burning)
			{
				// The text asks the user to spend the expiring amount by the expiration date.
				// GrammarHelper picks the noun form for the count, and the "M" format gives a
				// month-and-day date.
				PointsBurningText =
					$"Потратьте {result.Value.Points.ToPointsString("#####0.00", true)} {GrammarHelper.DeclineNoun(result.Value.Points, "балл ", "балла ", "баллов ")}до {result.Value.ExpirationDate:M}";
			}

			if (BalanceControlType == BalanceControlType.Balance)
			{
				// The last balance update time is read from the user context's card, not from the
				// request result. When it is missing, a load-failure message is shown instead.
				var lastUpdateTime = _userContext.LoyaltyCard?.LastBalanceUpdateTime;
				PointsBurningText =
					lastUpdateTime is not null
						? $"Баланс на {lastUpdateTime:HH:mm}, {lastUpdateTime:dd MMMM}"
						: "Не удалось загрузить данные";
			}
		}

		private async Task LoadDelayed()
		{
			var result = await _loyaltyManager.GetDelayedPoints(Timeout);
			if (result.IsFailure)
			{
				DelayedPointsAvailable = false;
				return;
			}
			// Takes the points of the first delayed entry, or the default value (zero) when the
			// list is empty.
			var toBeActivatedPoints = result.Value.DelayedPoints.Select(p => p.Points).FirstOrDefault();
			// Delayed points are shown only on the loyalty tab and only when there is at least one
			// delayed entry.
			DelayedPointsAvailable = ParentViewModel is LoyaltyTabViewModel && result.Value.DelayedPoints.Any();
			// The text is built even when the list is empty, using the zero amount. GrammarHelper
			// declines both verbs and the noun to agree with the amount.
			DelayedPointsText = $"Скоро {GrammarHelper.DeclineNoun(toBeActivatedPoints, "станет", "станут", "станут")} { GrammarHelper.DeclineNoun(toBeActivatedPoints, "активен", "активны", "активны")} {toBeActivatedPoints.ToPointsString("#####0.00", true)} {GrammarHelper.DeclineNoun(toBeActivatedPoints, "балл ", "балла ", "баллов ")}";
		}
	}
}
