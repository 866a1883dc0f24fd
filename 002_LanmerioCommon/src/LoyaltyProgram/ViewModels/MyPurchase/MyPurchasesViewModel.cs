/*
 * Shows the loyalty purchase history as a feed, with filter tabs and navigation to per-item detail
 * screens. On each resume, OnResumed reloads through the repository using the active filter's
 * operation types. On the first resume, while FiltersPane has no active filter, it builds the
 * filter tabs from the operation types of the items just loaded. Choosing a tab marks it selected
 * in SetActiveFilter and reloads. Tapping an item pushes a parameter into one of two subjects,
 * which views observe as the Open…Command streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;
using Lanmerio.Common.Navigation;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase
{
    public sealed class MyPurchasesViewModel : FeedViewModel<FeedItemViewModel>
    {
        private readonly Parameter _parameter;
        private readonly ILoyaltyPurchasesRepository _purchasesRepository;
        private readonly ILoyaltyManager _loyaltyManager;
        private readonly IAdminContext _adminContext;
        private readonly UrlNavigationHandler _urlNavigationHandler;
        /// <summary>
        /// Turns on the delayed-points banner whose three texts are below; only SetActiveFilter
        /// changes it.
        /// </summary>
        private bool _delayedPointsVisible;
        private HeaderViewModel _filtersPane;
        /// <summary>
        /// Empty until a load returns a fetch time later than DateTime.MinValue.
        /// </summary>
        private string _timeOfLastComarchResponse = string.Empty;
        private bool _isComarchConnectionLost;
        /// <summary>
        /// Kept private so that only OnPurchaseItemsSelected emits; views see these subjects only
        /// through the debounced Open…Command properties.
        /// </summary>
        private readonly Subject<OperationDetailsViewModel.Parameter> _openOperationDetails = new();
        private readonly Subject<PurchaseDetailsViewModel.Parameter> _openPurchaseDetails = new();
        private VisualState _state = VisualState.InProgress;

        public string DelayedPointsTitle { get; } = "Ожидаемая активация баллов";
        public string DelayedPointsDescription { get; } = "Баллы станут активны через 14 дней после покупки";
        public string DelayedPointsLink { get; } = "Правила начисления и списания";

        public UICommand<InfoPages.InfoPageViewModel.Parameter> OpenDelayedPointsInfoPageCommand { get; } =
            new(new InfoPages.InfoPageViewModel.Parameter(InfoPages.InfoType.LoyaltyPolicy));


        public MyPurchasesViewModel(
            Parameter parameter,
            IAdminContext adminContext,
            ILoyaltyPurchasesRepository purchasesRepository,
            ILoyaltyManager loyaltyManager,
            UrlNavigationHandler urlNavigationHandler)
        {
            _parameter = parameter;
            _adminContext = adminContext;
            _purchasesRepository = purchasesRepository;
            _loyaltyManager = loyaltyManager;
            _urlNavigationHandler = urlNavigationHandler;
            // Starts with a pane that has no active filter, which is what makes the first
            // OnResumed build the filter tabs.
            FiltersPane = new HeaderViewModel();

            // Registers the repository with this view model's CloseDisposable.
            _purchasesRepository.AddTo(CloseDisposable);
        }

        public string ScreenTitle
            => "Мои покупки";

        public string EmptyHistoryTitle
            => "Тут появится история ваших покупок";

        public string EmptyHistoryDescription
            => "Совершайте покупки в магазинах\nТРИМАРТ, получайте и списывайте баллы";

        public string ConnectionErrorText
            => _loyaltyManager.ConnectionErrorText;

        public string ConnectionErrorImage
            => _loyaltyManager.ConnectionErrorImage;

        public string TimeOfLastComarchResponse
        {
            get => _timeOfLastComarchResponse;
            private set
            {
                // Ordinal equality skips the change notification when a reload gives the same
                // label.
                if (string.Equals(_timeOfLastComarchResponse, value, StringComparison.Ordinal))
                    return;

                _timeOfLastComarchResponse = value;
                RaisePropertyChanged(nameof(TimeOfLastComarchResponse));
            }
        }

        public bool DelayedPointsVisible
        {
            get => _delayedPointsVisible;
            private set
            {
                if (_delayedPointsVisible == value)
                    return;

                _delayedPointsVisible = value;
                RaisePropertyChanged(nameof(DelayedPointsVisible));
            }
        }

        public HeaderViewModel FiltersPane
        {
            get => _filtersPane;
            private set
            {
                if (Equals(_filtersPane, value))
                    return;

                _filtersPane = value;
                RaisePropertyChanged(nameof(FiltersPane));
            }
        }
        public VisualState State
        {
            get => _state;
            private set
            {
                if (_state == value)
                    return;

                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }
        public bool IsComarchConnectionLost
        {
            get => _isComarchConnectionLost;
            private set
            {
                if (_isComarchConnectionLost == value)
                    return;

                _isComarchConnectionLost = value;
                RaisePropertyChanged(nameof(IsComarchConnectionLost));
            }
        }
        /// <summary>
        /// Each read calls Debounce on the subject again, so subscribers should keep the stream
        /// they got rather than reading the property repeatedly.
        /// </summary>
        public IObservable<OperationDetailsViewModel.Parameter> OpenOperationDetailsCommand
            => _openOperationDetails.Debounce(300);

        public IObservable<PurchaseDetailsViewModel.Parameter> OpenPurchaseDetailsCommand
            => _openPurchaseDetails.Debounce(300);

        public override async Task OnResumed()
        {
            // Loading must finish before InitializeFiltersPane, because the tabs are built from
            // ItemsCollection.
            await base.OnResumed();

            await LoadPurchasesByType();

            // Runs only while there is no active filter, so the tabs reflect the first unfiltered
            // load and are not rebuilt later. If that load failed or was empty, only the "all" tab
            // exists.
            if (FiltersPane.ActiveFilter == null)
                InitializeFiltersPane();

            // Picks the first tab whose types contain the requested type. For example, GamePoints
            // maps to the combined points tab. If no tab matches, filter is null and
            // OnFilterItemsSelected returns without doing anything.
            if (_parameter.OperationType.HasValue)
            {
                var filter = FiltersPane.Filters
                    .FirstOrDefault(f => f.OperationTypes.Contains(_parameter.OperationType.Value));
                var position = FiltersPane.Filters.IndexOf(filter);
                // This call is async void and is not awaited, so OperationType is cleared right
                // after the filtered reload starts.
                OnFilterItemsSelected(filter, position);
                // Clearing the request means later resumes keep whatever tab the user chose,
                // instead of jumping back to the requested one.
                _parameter.OperationType = null;
            }
        }

        /// <summary>
        /// Fire-and-forget: returns before the reload completes, and State reports progress and the
        /// result.
        /// </summary>
        public void RetryLoadPurchasesByType()
            => LoadPurchasesByType().SafeFireAndForget();

        /// <summary>
        /// Tab callback handed to every FilterItemViewModel. Re-tapping the active tab is ignored,
        /// so the list is not reloaded needlessly.
        /// </summary>
        private async void OnFilterItemsSelected(FilterItemViewModel filterItem, int position)
        {
            if (filterItem == null)
                return;

            if (FiltersPane.ActiveFilter == filterItem)
                return;

            try
            {
                SetActiveFilter(filterItem);

                await LoadPurchasesByType();
            }
            catch (Exception)
            {
            }
        }

        public void OnPurchaseItemsSelected(FeedItemViewModel feedItem, int position)
        {
            // Store purchases and online purchases open the purchase details screen. Every other
            // PurchaseItemViewModel opens operation details, and feed items of any other type are
            // ignored.
            if (feedItem is PurchaseItemViewModel whyNameYouAsPurchaseItemViewModel && whyNameYouAsPurchaseItemViewModel.OperationType is QualifiedLoyaltyOperationType.Purchase or QualifiedLoyaltyOperationType.OnlinePurchase or QualifiedLoyaltyOperationType.DelayedOnlinePurchase)
            {
                var purchase = (PurchaseItemViewModel)feedItem;
                // The stamps flag is read from the admin config at tap time and defaults to false
                // when the config or its stamps section is null.
                purchase.ShouldDisplayStamps = _adminContext.AppConfig?.StampsConfig?.ShowStampsInHistory ?? false;
                // Passes the lost-connection flag from the last load so that the detail screen can
                // show its error state.
                _openPurchaseDetails.OnNext(new PurchaseDetailsViewModel.Parameter(purchase, IsComarchConnectionLost));
            }
            else
            {
                if (feedItem is PurchaseItemViewModel purchaseItemViewModel)
                {
                    _openOperationDetails.OnNext(new OperationDetailsViewModel.Parameter(purchaseItemViewModel, IsComarchConnectionLost));
                }
            }
        }

        /// <summary>
        /// Replaces the feed with the history for the active filter's operation types and ends in
        /// Error, Empty or Default state.
        /// </summary>
        private async Task LoadPurchasesByType()
        {
            State = VisualState.InProgress;
            // Clearing first keeps items from the previous filter off screen while the request
            // runs and after it fails.
            ItemsCollection.Clear();

            var shouldDisplayStamps = _adminContext.AppConfig?.StampsConfig?.ShowStampsInHistory ?? false;

            // With no active filter, it sends a single zero operation type, the same value the
            // "all" tab is created with.
            var activeFilterValues = FiltersPane.ActiveFilter != null
                ? FiltersPane.ActiveFilter.OperationTypes
                : new QualifiedLoyaltyOperationType[] { 0 };

            Result<LoyaltyPurchases, DomainError> result =
                await _purchasesRepository.GetHistoryAsync(activeFilterValues, shouldDisplayStamps);

            // On failure the feed stays empty and the fetch label and lost-connection flag keep
            // their previous values.
            if (result.IsFailure)
            {
                State = VisualState.Error;
                return;
            }

            var purchases = result.Value;
            var fetchTime = purchases.FetchTime;

            // DateTime.MinValue means that no fetch time was supplied, and the label is then
            // blanked.
            TimeOfLastComarchResponse = fetchTime > DateTime.MinValue
                ? "Данные на " + fetchTime.ToTimeDayMonthFormat()
                : string.Empty;

            // The flag is raised only when cached data is actually shown. An empty cached result
            // gives the Empty state instead, for example FromCache true with zero items gives
            // false.
            IsComarchConnectionLost = purchases.FromCache && purchases.Items.Any();

            if (!purchases.Items.Any())
                State = VisualState.Empty;
            else
            {
                ItemsCollection.ReplaceRange(purchases.Items);
                State = VisualState.Default;
            }
        }

        /// <summary>
        /// Builds the tab list in a fixed order: "all", purchases, orders, combined points, point
        /// corrections, expired points, combined stamps, then delayed points. A tab is added only
        /// when a loaded item has one of its types. For example, items of types Purchase and
        /// GamePoints give three tabs: all, Purchase and points.
        /// </summary>
        private void InitializeFiltersPane()
        {
            // GroupBy followed by First gives each distinct operation type once.
            var filtersToAdd = ItemsCollection
                .OfType<PurchaseItemViewModel>()
                .GroupBy(p => p.OperationType)
                .Select(group => group.First().OperationType)
                .ToList();

            var filters = new List<FilterItemViewModel>();
            // The "all" tab starts selected, which SetActiveFilter relies on when it looks for the
            // currently selected tab.
            FilterItemViewModel allFilter = new (OnFilterItemsSelected, 0) { IsSelected = true };
            filters.Add(allFilter);
            if (filtersToAdd.Contains(QualifiedLoyaltyOperationType.Purchase))
            {
                filters.Add(new FilterItemViewModel(OnFilterItemsSelected, QualifiedLoyaltyOperationType.Purchase));
            }
            if (filtersToAdd.Contains(QualifiedLoyaltyOperationType.Order))
            {
                filters.Add(new FilterItemViewModel(OnFilterItemsSelected, QualifiedLoyaltyOperationType.Order));
            }
            if (filtersToAdd.Contains(QualifiedLoyaltyOperationType.PointsRecieved) ||
                filtersToAdd.Contains(QualifiedLoyaltyOperationType.PointsGivenAway) ||
                filtersToAdd.Contains(QualifiedLoyaltyOperationType.GamePoints))
            {
                filters.Add(new FilterItemViewModel(OnFilterItemsSelected,
                    QualifiedLoyaltyOperationType.PointsRecieved,
                    QualifiedLoyaltyOperationType.PointsGivenAway,
                    QualifiedLoyaltyOperationType.GamePoints));
            }
            if (filtersToAdd.Contains(QualifiedLoyaltyOperationType.PointsCorrected))
            {
                filters.Add(new FilterItemViewModel(OnFilterItemsSelected, QualifiedLoyaltyOperationType.PointsCorrected));
            }
            if (filtersToAdd.Contains(QualifiedLoyaltyOperationType.PointsExpired))
            {
                filters.Add(new FilterItemViewModel(OnFilterItemsSelected, QualifiedLoyaltyOperationType.PointsExpired));
            }
            if (filtersToAdd.Contains(QualifiedLoyaltyOperationType.StampsRecieved) ||
                filtersToAdd.Contains(QualifiedLoyaltyOperationType.StampsGivenAway) ||
                filtersToAdd.Contains(QualifiedLoyaltyOperationType.StampsCorrecred) ||
                filtersToAdd.Contains(QualifiedLoyaltyOperationType.StampsExpired) ||
                filtersToAdd.Contains(QualifiedLoyaltyOperationType.GameStamps))
            {
                filters.Add(new FilterItemViewModel(OnFilterItemsSelected,
                    QualifiedLoyaltyOperationType.StampsRecieved,
                    QualifiedLoyaltyOperationType.StampsGivenAway,
                    QualifiedLoyaltyOperationType.StampsCorrecred,
                    QualifiedLoyaltyOperationType.StampsExpired,
                    QualifiedLoyaltyOperationType.GameStamps));
            }
            // Delayed points are detected per item through HasDelayedPoints, not through an
            // operation type.
            if (ItemsCollection.Any(feed => (feed is PurchaseItemViewModel purchase) && purchase.HasDelayedPoints))
            {
                filters.Add(new FilterItemViewModel(OnFilterItemsSelected, QualifiedLoyaltyOperationType.DelayedPoints));
            }
            FiltersPane.Filters = filters;
            FiltersPane.ActiveFilter = allFilter;
        }

        /// <summary>
        /// Precondition: exactly one tab in FiltersPane.Filters is selected. First throws if none
        /// is, and inside OnFilterItemsSelected that exception ends the switch before the reload.
        /// </summary>
        private void SetActiveFilter(FilterItemViewModel filter)
        {
            // The banner is visible only for the delayed-points tab.
            DelayedPointsVisible = filter.OperationTypes.Contains(QualifiedLoyaltyOperationType.DelayedPoints);
            FiltersPane.Filters.First(f => f.IsSelected).IsSelected = false;
            filter.IsSelected = true;
            FiltersPane.ActiveFilter = filter;
        }

        public void HandleLink(string url)
        {
            _urlNavigationHandler.HandleUrl(url);
        }
        /// <summary>
        /// Navigation parameter. OperationType is settable so that OnResumed can consume a
        /// requested filter once.
        /// </summary>
        public class Parameter
        {
            public QualifiedLoyaltyOperationType? OperationType { get; set; }

            public Parameter()
            {
            }

            public Parameter(QualifiedLoyaltyOperationType? operationType)
            {
                OperationType = operationType;
            }
        }
    }
}
