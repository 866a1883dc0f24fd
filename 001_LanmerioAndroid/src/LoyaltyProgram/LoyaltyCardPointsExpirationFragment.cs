/*
 * Shows loyalty points that are about to expire as a list of month-and-year headers, date headers
 * and point rows, placed under a balance view inside a toolbar screen. OnViewCreated looks up the
 * views and sets up a RecyclerView adapter. The adapter uses three delegates: each item's runtime
 * type picks a layout id, the layout id picks a view holder, and the holder type picks how the
 * item is bound. A visibility switch driven by ViewModel.State shows the loading, error or empty
 * view. After the first layout pass, ViewTreeMeasured stretches the loading-state container to
 * fill the scroll area. A scroll listener shows a divider line whenever the content is not at the
 * top.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.Widget;
using AsyncAwaitBestPractices;
using Lanmerio.Android.LoyaltyProgram.ViewHolders;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;
using CSharpFunctionalExtensions;
using AndroidX.AppCompat.Widget;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;
using AndroidX.Fragment.App;
using VisibilitySwitch;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyCardPointsExpirationFragment : BaseToolbarFragment<LoyaltyCardPointsExpirationViewModel>, NestedScrollView.IOnScrollChangeListener
    {
        #region Fields

        /// <summary>
        /// These fields are read later by ViewTreeMeasured and OnScrollChange, so they are kept
        /// beyond OnViewCreated, unlike the other views found there.
        /// </summary>
        private NestedScrollView _scrollView;
        private View _scrolledLineView;
        private View _topContentView;
        private View _warningInfoView;

        #endregion

        public LoyaltyCardPointsExpirationFragment(Func<Fragment, LoyaltyCardPointsExpirationViewModel> newViewModel)
            : base(newViewModel)
        {
        }

        protected override int LayoutId => Resource.Layout.fragment_loyalty_card_points_expiration;

        protected override bool HasNavigationButton()
        {
            return true;
        }

        #region Life cycle

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            
            ToolbarTitle = ViewModel.ScreenTitle;
            
            void setupUiReferences()
            {
                _scrollView = view.FindViewById<NestedScrollView>(Resource.Id.nsvLoyaltyCardPoints);
                _scrolledLineView = view.FindViewById(Resource.Id.vScrollLine);
                var loyaltyBalanceView = view.FindViewById<NewLoyaltyBalanceView>(Resource.Id.nlbLoyaltyCardBalance);
                _topContentView = view.FindViewById(Resource.Id.clLoyaltyCardBalanceContainer);

                var warningLabel = view.FindViewById<TextView>(Resource.Id.tvWarningInfo);
                var pointsRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.rvLoyaltyCardPoints);
                _warningInfoView = view.FindViewById(Resource.Id.llWarningInfo);
                var loadingState = view.FindViewById(Resource.Id.clLoadingStates);

                var emptyTitle = view.FindViewById<TextView>(Resource.Id.tvEmptyTitle);
                var emptyDescription = view.FindViewById<TextView>(Resource.Id.tvEmptyDescription);

                var errorStateView = view.FindViewById(Resource.Id.vErrorState);
                var errorTitle = errorStateView.FindViewById<TextView>(Resource.Id.tvMyPointsErrorTitle);
                var errorMessage = errorStateView.FindViewById<TextView>(Resource.Id.tvMyPointsErrorDescription);
                var retryButton = errorStateView.FindViewById<AppCompatButton>(Resource.Id.bRetry);
                // The scan button lives inside the error state view and opens the barcode dialog
                // from that state.
                var scanQrButton = errorStateView.RequireView<Button>(Resource.Id.bMyLoyaltyCardPoints);

                var conditionView = view.FindViewById(Resource.Id.clLoyaltyCardConditions);
                
                // Nested scrolling is turned off so that the list scrolls together with the outer
                // NestedScrollView instead of handling scroll gestures separately.
                pointsRecyclerView.NestedScrollingEnabled = false;
                pointsRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));

                var pointsAdapter = new ObservableRecyclerAdapter<FeedItemViewModel, CachingViewHolder>
                {
                    CreateViewHolderDelegate = CreateViewHolderDelegate,
                    GetItemViewTypeDelegate = GetItemViewTypeDelegate,
                    BindViewHolderDelegate = BindViewHolderDelegate
                };
                pointsRecyclerView.SetAdapter(pointsAdapter);

                emptyTitle.Text = ViewModel.EmptyTitle;
                emptyDescription.Text = ViewModel.EmptyDescription;

                _scrollView.SetOnScrollChangeListener(this);

                // The listener is attached to loadingState's tree observer and is given
                // loadingState, so the measured and resized view is this loading-state container.
                loadingState.ViewTreeObserver.AddOnGlobalLayoutListener(
                    new OneTimeOnGlobalLayoutListener(loadingState, ViewTreeMeasured));

                void setupViewStateHandling()
                {
                    // None has no view registered, while Loading, Error and Empty each show their
                    // own container.
                    var viewSwitch = new VisibilitySwitch<LoyaltyCardPointsExpirationViewModel.VisualState>(ViewModel.State)
                    {
                        { LoyaltyCardPointsExpirationViewModel.VisualState.None },
                        { LoyaltyCardPointsExpirationViewModel.VisualState.Loading, loadingState },
                        { LoyaltyCardPointsExpirationViewModel.VisualState.Error, errorStateView },
                        { LoyaltyCardPointsExpirationViewModel.VisualState.Empty, conditionView }
                    };

                    // The entries before EqualityFlag.OneTime follow the view model as it changes,
                    // while the hint text and the adapter's data source after the flag are
                    // assigned only once.
                    new EBind.EBinding
                    {
                        { () => viewSwitch.SwitchState(ViewModel.State) },
                        { () => errorTitle.Text == ViewModel.ErrorTitle },
                        { () => errorMessage.Text == ViewModel.ErrorDescription },
                        { retryButton, nameof(retryButton.Click), () => ViewModel.Retry() },
                        { scanQrButton, nameof(scanQrButton.Click), () => this.Show<LoyaltyCardPdf417PortraitFragment>() },
                        EBind.EqualityFlag.OneTime,
                        { () => warningLabel.Text == ViewModel.HintText },
                        { () => pointsAdapter.DataSource == ViewModel.ItemsCollection }
                    }.AutoDisposeOnDestroy(ViewLifecycleOwner);
                }

                void setupLoyaltyBalance()
                {
                    loyaltyBalanceView.Setup(ViewModel.NewLoyaltyCardBalanceItemViewModel, ViewLifecycleOwner);
                }

                setupViewStateHandling();
                setupLoyaltyBalance();
            }

            setupUiReferences();
        }

        /// <summary>
        /// The view type used here is the layout resource id itself, as returned by
        /// GetItemViewTypeDelegate. The view is inflated without being attached, because
        /// RecyclerView attaches it itself. An unknown id throws.
        /// </summary>
        private CachingViewHolder CreateViewHolderDelegate(ViewGroup recyclerView, int cellLayoutId)
        {
            var view = LayoutInflater.Inflate(cellLayoutId, recyclerView, false);

            if (cellLayoutId == Resource.Layout.view_holder_month_and_year)
            {
                return new MonthAndYearItemViewHolder(view);
            }

            if (cellLayoutId == Resource.Layout.view_holder_date_item)
            {
                return new DateItemViewHolder(view);
            }

            if (cellLayoutId == Resource.Layout.view_holder_loyalty_card_expiring_points)
            {
                return new PointsExpirationItemViewHolder(view);
            }

            throw new NotImplementedException($"Cannot resolve any ViewHolder for {cellLayoutId} cell layout id");
        }

        /// <summary>
        /// Types are matched exactly, so a subclass of one of these item view models is not
        /// recognised and throws. For example, a DateItemViewModel at position 3 yields
        /// view_holder_date_item.
        /// </summary>
        private int GetItemViewTypeDelegate(int position)
        {
            var valuesCollection = ViewModel.ItemsCollection;
            var valueType = valuesCollection[position].GetType();

            if (valueType == typeof(MonthAndYearItemViewModel))
            {
                return Resource.Layout.view_holder_month_and_year;
            }

            if (valueType == typeof(DateItemViewModel))
            {
                return Resource.Layout.view_holder_date_item;
            }

            if (valueType == typeof(PointsExpirationItemViewModel))
            {
                return Resource.Layout.view_holder_loyalty_card_expiring_points;
            }

            throw new NotImplementedException($"Cannot resolve any cell layout id for {valueType} type");
        }

        /// <summary>
        /// The model's type already chose the holder through its layout id, so each cast matches
        /// its holder. A holder that matches no case is left unbound. The disposable is passed to
        /// DoBind for that row's subscriptions.
        /// </summary>
        private void BindViewHolderDelegate
        (
            CachingViewHolder holder, FeedItemViewModel model,
            int position, System.Reactive.Disposables.CompositeDisposable disposable
        )
        {
            switch (holder)
            {
                case MonthAndYearItemViewHolder yearHolder:
                    yearHolder.DoBind((MonthAndYearItemViewModel) model, disposable);
                    break;
                case DateItemViewHolder dateHolder:
                    dateHolder.DoBind((DateItemViewModel) model, disposable);
                    break;
                case PointsExpirationItemViewHolder pointsHolder:
                    pointsHolder.DoBind((PointsExpirationItemViewModel) model, disposable);
                    break;
            }
        }

        #endregion

        #region View state configure

        private void ViewTreeMeasured(View view)
        {
            // Inside the fragment, View.MeasureSpec is the Android type, while View.MeasuredHeight
            // is the fragment's root view. The container is measured at exactly the scroll view's
            // width and at most the root's height.
            var desiredWidth = View.MeasureSpec.MakeMeasureSpec(_scrollView.MeasuredWidth,
                MeasureSpecMode.Exactly);
            var desiredHeight = View.MeasureSpec.MakeMeasureSpec(View.MeasuredHeight,
                MeasureSpecMode.AtMost);
            view.Measure(desiredWidth, desiredHeight);

            var warningLayoutHeight = view.MeasuredHeight;
            var scrollHeight = _scrollView.MeasuredHeight;
            var topContentHeight = _topContentView.MeasuredHeight;
            var layoutParams = view.LayoutParameters;

            // For example, with a scroll height of 1600 and top content of 600, the available
            // height is 1000. A container measuring 700 is stretched to 1000, while one measuring
            // 1200 keeps 1200.
            var availableHeight = scrollHeight - topContentHeight;
            var correctLayoutHeight = warningLayoutHeight < availableHeight ? availableHeight : warningLayoutHeight;
            layoutParams.Height = correctLayoutHeight;
            view.LayoutParameters = layoutParams;
        }

        #endregion

        #region INestedScroll impl

        public void OnScrollChange
        (
            NestedScrollView v, int scrollX, int scrollY,
            int oldScrollX, int oldScrollY
        )
        {
            // The divider is visible only while the content is scrolled away from the very top,
            // which is scrollY 0.
            _scrolledLineView.Visibility = scrollY == 0 ? ViewStates.Gone : ViewStates.Visible;
        }

        #endregion
    }
}
