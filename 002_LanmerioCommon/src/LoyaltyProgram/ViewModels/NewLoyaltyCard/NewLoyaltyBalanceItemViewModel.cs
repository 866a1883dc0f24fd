/*
 * Loads the loyalty card balance through ILoyaltyManager and splits each decimal amount into whole
 * and fractional display strings. It then builds a status message: an expiration notice in Burning
 * mode, or the last update time in Balance mode. Some card statuses hand control to ILoginManager
 * and stop loading part way through. Refresh reruns the same load, but only after one
 * InitializeAsync call has reached its end. Two navigation requests go out through subjects that
 * are exposed only as debounced observables.
 */
using System;
using System.Globalization;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.NewLoyaltyCard
{
    public class NewLoyaltyBalanceItemViewModel : BaseItemViewModel
    {
        private readonly ILoyaltyManager _loyaltyManager;
        private readonly IUserContext _userContext;
        private readonly ILoginManager _loginManager;
        private readonly IAdminContext _adminContext;
        /// <summary>
        /// Set only on the last line of InitializeAsync. The early returns for card status leave it
        /// false, and Refresh stays a no-op until it is set.
        /// </summary>
        private bool _isInitialized;

        private bool _isRefreshing;
        private bool _isBalanceEmpty;
        private bool _isMarksViewAvailable;
        private BalanceControlType _balanceControlType = BalanceControlType.Balance;
        /// <summary>
        /// The "-" placeholders stay on screen until a successful balance load replaces them. A
        /// failed load leaves whatever was shown before.
        /// </summary>
        private string _points = "-";
        private string _kopecks = "-";
        private string _expressPoints = "-";
        private string _expressKopecks = "-";
        private string _marks = "-";
        private string _messageText = "";
        /// <summary>
        /// These subjects are fed by the Navigate methods and seen by subscribers only through the
        /// Debounce wrappers below.
        /// </summary>
        private readonly Subject<Unit> _navigateToPointsExpiration = new Subject<Unit>();
        private readonly Subject<Unit> _navigateToPurchaseHistory = new Subject<Unit>();

        public NewLoyaltyBalanceItemViewModel(
            ILoyaltyManager loyaltyManager,
            IUserContext userContext,
            IAdminContext adminContext,
            ILoginManager loginManager)
        {
            _loyaltyManager = loyaltyManager;
            _userContext = userContext;
            _adminContext = adminContext;
            _loginManager = loginManager;
        }

        public BalanceControlType BalanceControlType
        {
            get => _balanceControlType;
            private set
            {
                if (_balanceControlType == value) return;
                _balanceControlType = value;
                RaisePropertyChanged(nameof(BalanceControlType));
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            private set
            {
                if (_isRefreshing == value) return;
                _isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }

        public bool IsBalanceEmpty
        {
            get => _isBalanceEmpty;
            private set
            {
                if (_isBalanceEmpty == value) return;
                _isBalanceEmpty = value;
                RaisePropertyChanged(nameof(IsBalanceEmpty));
            } 
        }

        public bool IsMarksViewAvailable
        {
            get => _isMarksViewAvailable;
            private set
            {
                if (_isMarksViewAvailable == value) return;
                _isMarksViewAvailable = value;
                RaisePropertyChanged(nameof(IsMarksViewAvailable));
            }
        }

        public string PointsName => "Баллы";
        public string ExpressPointsName => "Экспресс";
        public string MarksName => "Марки";
        
        public string Points
        {
            get => _points;
            private set
            {
                if (string.Equals(_points, value, StringComparison.Ordinal)) return;
                _points = value;
                RaisePropertyChanged(nameof(Points));
            }
        }

        public string Kopecks
        {
            get => _kopecks;
            private set
            {
                if (string.Equals(_kopecks, value, StringComparison.Ordinal)) return;
                _kopecks = value;
                RaisePropertyChanged(nameof(Kopecks));
            }
        }

        public string ExpressPoints
        {
            get => _expressPoints;
            private set
            {
                if (string.Equals(_expressPoints, value, StringComparison.Ordinal)) return;
                _expressPoints = value;
                RaisePropertyChanged(nameof(ExpressPoints));
            }
        }
        
        public string ExpressKopecks
        {
            get => _expressKopecks;
            private set
            {
                if (string.Equals(_expressKopecks, value, StringComparison.Ordinal)) return;
                _expressKopecks = value;
                RaisePropertyChanged(nameof(ExpressKopecks));
            }
        }
        
        public string Marks
        {
            get => _marks;
            private set
            {
                if (string.Equals(_marks, value, StringComparison.Ordinal)) return;
                _marks = value;
                RaisePropertyChanged(nameof(Marks));
            }
        }

        public string MessageText
        {
            get => _messageText;
            private set
            {
                if (string.Equals(_messageText, value, StringComparison.Ordinal)) return;
                _messageText = value;
                RaisePropertyChanged(nameof(MessageText));
            } 
        }

        /// <summary>
        /// The getter is evaluated on each read, so Debounce is called again every time the
        /// property is accessed.
        /// </summary>
        public IObservable<Unit> NavigateToPointsExpirationCommand =>
            _navigateToPointsExpiration.Debounce(300); 
        
        public IObservable<Unit> NavigateToPurchaseHistoryCommand =>
            _navigateToPurchaseHistory.Debounce(300); 

        private bool _trackAnalytics = false;
        
        public bool TrackAnalytics
        {
            get => _trackAnalytics;
            set
            {
                if(_trackAnalytics == value) return;
                _trackAnalytics = value;
                RaisePropertyChanged(nameof(TrackAnalytics));
            }
        }

        /// <summary>
        /// This reports analytics on every call. NavigateToPointsExpiration reports only when
        /// TrackAnalytics is true.
        /// </summary>
        public void NavigateToPurchaseHistory()
        {
            AppAnalytics.AppMetrica.TapLoyaltyOnScoreStatistic();
            _navigateToPurchaseHistory.OnNext(Unit.Default);
        }

        public void NavigateToPointsExpiration()
        {
            if (TrackAnalytics)
            {
                AppAnalytics.Firebase.ButtonClick("loyality_tap_on_score_statistic");
            }
            
            _navigateToPointsExpiration.OnNext(Unit.Default);
        }

        /// <summary>
        /// Mode is set first so the UI reflects it even while the awaits are pending. The balance
        /// and expiration calls both use the same timeout, and Refresh relies on the default of 15.
        /// </summary>
        public async Task InitializeAsync(BalanceControlType balanceControlType, int timeout = 15)
        {
            BalanceControlType = balanceControlType;
            
            var balance = await _loyaltyManager.GetBalanceAsync(timeout);
            // The null-conditional chain turns a missing AppConfig or StampsConfig into false.
            IsMarksViewAvailable = _adminContext.AppConfig?.StampsConfig?.ShowStampsBalance == true;

            if (balance.IsSuccess)
            {
                // The cast truncates toward zero: 123.45 gives "123". A decimal outside the int
                // range makes the explicit conversion throw OverflowException.
                Points = $"{(int)balance.Value.PointsAmount}";
                // The invariant culture guarantees a '.' separator for the split. For example,
                // 123.45 becomes "123.45" and then "45", and 7 becomes "7.00" and then "00".
                Kopecks = balance.Value.PointsAmount.ToString("0.00", CultureInfo.InvariantCulture).Split('.')[1] ?? "";
                ExpressPoints = $"{(int)balance.Value.EPointsAmount}";
                ExpressKopecks = balance.Value.EPointsAmount.ToString("0.00", CultureInfo.InvariantCulture).Split('.')[1] ?? "";
                // Marks show only the whole part of StampsAmount, with no fractional string.
                Marks = $"{(int)balance.Value.StampsAmount}";
                
                // IsBalanceEmpty is only ever set to true here; the line after the expiration call
                // assigns it again from the same balance check whenever that code is reached.
                if (balance.Value.PointsAmount == decimal.Zero && balance.Value.EPointsAmount == decimal.Zero)
                {
                    IsBalanceEmpty = true;
                }
                
                // NotAssociated and AssociatedOnCancelledAccount go to the rollout card options,
                // and ClosedByFraud opens the blocked card screen. Each of these returns before
                // the message is built and before _isInitialized is set. Any other status falls
                // through.
                switch (balance.Value.CardStatus)
                {
                    case LoyaltyCardStatus.NotAssociated:
                    case LoyaltyCardStatus.AssociatedOnCancelledAccount:
                        await _loginManager.ProceedLoyaltyRolloutCardOptions();
                        return;
                    case LoyaltyCardStatus.ClosedByFraud:
                        await _loginManager.OpenCardBlocked();
                        return;
                }
            }
            
            // This is requested in both modes and even when the balance call failed. In Balance
            // mode the result goes unused.
            var callResult = await _loyaltyManager.GetExpirationPointsAndDate(timeout);

            // The expiration message is built only in Burning mode; in Balance mode the
            // update-time text below is shown instead.
            if (callResult.IsSuccess && balanceControlType == BalanceControlType.Burning)
            {
                var expirationPoints = callResult.Value;
                // The noun forms carry trailing spaces, so the template below needs no space
                // before "до". The amount uses N2 with the current culture.
                var expirationText = GrammarHelper.DeclineNoun(expirationPoints.Points, "балл ", "балла ", "баллов ");
                // If this call fails in Burning mode, MessageText keeps its previous value.
                MessageText = $"Потратьте {expirationPoints.Points:N2} {expirationText}до {expirationPoints.ExpirationDate:dd.MM.yy}";
            }
            
            // The empty state follows the loaded balance; a failed balance call keeps the previous value.
            if (balance.IsSuccess) IsBalanceEmpty = balance.Value.PointsAmount == decimal.Zero && balance.Value.EPointsAmount == decimal.Zero;

            // In Balance mode this overwrites MessageText every time, falling back to a
            // load-failure text when the card or its update time is null.
            if (balanceControlType == BalanceControlType.Balance)
            {
                var updateTime = _userContext.LoyaltyCard?.LastBalanceUpdateTime;

                // The month name in "dd MMMM" follows the current culture.
                MessageText = updateTime != null
                    ? $"Баланс на {updateTime:HH:mm}, {updateTime:dd MMMM}"
                    : "Не удалось загрузить данные"; 
            }
            
            _isInitialized = true;
        }

        /// <summary>
        /// Reloads with the mode already in effect. IsRefreshing brackets the await so the UI can
        /// show progress during it.
        /// </summary>
        public async Task Refresh()
        {
            if (_isInitialized)
            {
                IsRefreshing = true;
                await InitializeAsync(BalanceControlType);
                IsRefreshing = false;
            }
        }
    }
}
