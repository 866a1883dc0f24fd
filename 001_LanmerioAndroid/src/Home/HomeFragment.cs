/*
 * Builds the home screen: it turns the view model's command streams into navigation, popups and
 * tab switches, and binds the screen's views, lists and banner carousels to view-model state.
 * Subscriptions made in OnCreate live as long as the fragment, while those made in OnViewCreated
 * and its setup helpers are disposed with the view lifecycle. Popups go through a shared
 * DroidPopupQueue, which OnStart, OnStop and OnHiddenChanged pause and resume, and the same hooks
 * start and stop the three banner autoscrollers. The list of autoscrollers is filled in
 * OnViewCreated and emptied in OnDestroyView. A nested handler rebinds the last-order block
 * whenever the view model's last order changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Views;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Base;
using Lanmerio.Common.Home;
using Lanmerio.Android.Deeplinks;
using AndroidX.CardView.Widget;
using AndroidX.Lifecycle;
using AndroidX.SwipeRefreshLayout.Widget;
using Lanmerio.Android.Promotions;
using Lanmerio.Common.Extensions;
using Lanmerio.Android.Profile.Favorites;
using Lanmerio.Android.Common.UiUtils;
using ViewExtensions = Lanmerio.Android.Extensions.ViewExtensions;
using AndroidX.ViewPager2.Widget;
using Lanmerio.Common.Promotions;
using Lanmerio.Common.Promotions.ExtraPromotions;
using Lanmerio.Android.Catalog;
using Me.Relex.CircleIndicatorLib;
using Android.OS;
using Lanmerio.Android.Profile.Stores;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Android.Ecom.PriceChecker;
using Lanmerio.Common.NewYearGame;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;
using AndroidX.Core.App;
using Android;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using Lanmerio.Android.NewYearGame;
using Lanmerio.Android.LoyaltyProgram;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;
using AsyncAwaitBestPractices;
using Google.Android.Material.AppBar;
using AndroidX.CoordinatorLayout.Widget;
using Lanmerio.Android.Catalog.Search;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Drive;
using Lanmerio.Android.Ecom.AddressStoreSelection;
using Lanmerio.Android.Ecom.Cart;
using Lanmerio.Android.Ecom.Product;
using Lanmerio.Android.Helpers;
using Lanmerio.Android.Profile.Orders;
using Lanmerio.Android.Profile.SalesAndNews;
using Lanmerio.Android.Profile.WaitList;
using Lanmerio.Android.Recommendations;
using Lanmerio.Android.Reviews;
using Lanmerio.Android.Tooltips;
using Lanmerio.Android.Onboardings;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AdminTool.Onboardings;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Lanmerio.Common.Common;
using Lanmerio.Common.Drive;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Profile.Orders;
using Lanmerio.Common.Tooltips;
using Microsoft.Maui.ApplicationModel;
using static Lanmerio.Android.Extensions.ImageViewExtensions;
using PendingOrderViewModel = Lanmerio.Common.Profile.Orders.OrderItemViewModel;

namespace Lanmerio.Android.Home
{
    /// <summary>
    /// Acts as its own pull-to-refresh listener and app-bar offset listener, so both callbacks are
    /// implemented below rather than in separate objects.
    /// </summary>
    internal sealed class HomeFragment : BaseFragment<HomeViewModel>,
        SwipeRefreshLayout.IOnRefreshListener,
        AppBarLayout.IOnOffsetChangedListener
    {
        /// <summary>
        /// Used only by OpenDeeplinkCommand, which resolves a link against this fragment.
        /// </summary>
        private readonly IDeeplinkManager _deeplinkManager;
        /// <summary>
        /// Read on every queue resume to drop tooltip and Santa popups that were already shown this
        /// session.
        /// </summary>
        private readonly IAdminContext _adminContext;
        /// <summary>
        /// Assigned in OnViewCreated, so OnOffsetChanged, OnRefresh and RefreshDoneCommand touch it
        /// only while a view exists.
        /// </summary>
        private SwipeRefreshLayout _swipeRefreshLayout = null!;
        /// <summary>
        /// Created in OnCreate before any command subscription, because several handlers enqueue
        /// popups on it.
        /// </summary>
        private DroidPopupQueue _queueManager = null!;
        /// <summary>
        /// Found in OnViewCreated and updated by SetupDigitalCatalog whenever DigitalCatalogBanner
        /// changes.
        /// </summary>
        private ImageView _digitalCatalog;
        /// <summary>
        /// Holds one autoscroller per banner slider, added in OnViewCreated and cleared in
        /// OnDestroyView, so start and stop calls reach only the current view's carousels.
        /// </summary>
        private List<ViewPager2AutoScroller> _sliderScrollers = new();
        private RecyclerView _seasonOffersList = null!;
        /// <summary>
        /// Built in SetupOrderBlock and rebound each time OrdersHomeViewModel.LastOrder changes.
        /// </summary>
        private OrdersBlockViewHandler _ordersBlockViewHandler = null!;
        /// <summary>
        /// The game banner views are set once by SetupGameView and are also the click targets for
        /// OnPlayTap.
        /// </summary>
        private ViewGroup _newYearPlayViewLayout = null!;
        private SkottieAnimationView _newYearPlayView = null!;
        private ImageView _newYearPlayViewImage = null!;

        /// <summary>
        /// Last hidden value seen by OnHiddenChanged. It starts false, so a first call reporting
        /// "not hidden" is ignored.
        /// </summary>
        private bool _hidden;

        /// <summary>
        /// The view-model factory goes to the base class, which exposes the result as ViewModel.
        /// </summary>
        public HomeFragment(
            Func<Fragment, HomeViewModel> newViewModel,
            IDeeplinkManager deeplinkManager,
            IAdminContext adminContext) : base(newViewModel)
        {
            _deeplinkManager = deeplinkManager;
            _adminContext = adminContext;
        }

        protected override int LayoutId => Resource.Layout.fragment_home;

        /// <summary>
        /// These subscriptions are tied to the fragment, not its view, so they stay active while
        /// the view is destroyed and recreated. Their handlers only navigate or enqueue popups, so
        /// none of them depends on a live view.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The queue is attached to the parent fragment manager and disposed when the fragment
            // is destroyed.
            _queueManager = DroidPopupQueue.CreateFor(this);
            _queueManager
                .OnCreate(ParentFragmentManager)
                .AutoDisposeOnDestroy(this);

            // The soft-update popup is enqueued rather than shown directly, so it waits its turn
            // with the other queued popups.
            ViewModel.OpenSoftUpdatePopupCommand.SafeSubscribe(_ => OpenSoftUpdate(), this);

            ViewModel
                .OpenAddressCheckCommand
                .SafeSubscribe(p => Show<AddressFragment, AddressViewModel.Parameter>(p),
                    this);

            ViewModel.OpenCatalogCommand.SafeSubscribe(_ => NavigateTo<CatalogFragment>(), this);
            ViewModel.OpenSalesAndNewsCommand.SafeSubscribe(_ => NavigateTo<SalesAndNewsFragment>(), this);
            // The method group receives the command's parameter directly as the navigation
            // argument.
            ViewModel.OpenProductsCommand.SafeSubscribe(NavigateTo<ProductsFragment, ProductsViewModel.Parameter>, this);
            ViewModel.OpenFavoritesCommand.SafeSubscribe(_ => NavigateTo<FavoritesFragment>(), this);
            ViewModel.OpenWaitListCommand.SafeSubscribe(_ => NavigateTo<WaitListFragment>(), this);
            ViewModel.OpenPromotionDetailsCommand.SafeSubscribe(NavigateTo<PromotionFragment,
                PromotionViewModel.Parameter>, this);
            // Deeplink resolution is async, so it is handed to ViewModel.RunTask instead of being
            // awaited inside the synchronous subscription.
            ViewModel.OpenDeeplinkCommand.SafeSubscribe(link => ViewModel.RunTask(_deeplinkManager.ResolveDeeplink(this, link)), this);
            ViewModel.OpenShopListCommand.SafeSubscribe(_ => NavigateTo<StoresFragment>(true), this);
            ViewModel.ShowPersonalizedTriggerCommand.SafeSubscribe(OpenPersonalizedGreeting, this);
            ViewModel.OpenTooltipsCommand.SafeSubscribe(ShowTooltip, this);
            ViewModel.OpenExtraPromotion.SafeSubscribe(OpenExtraPromotion, this);
            ViewModel.OpenNewYearGamePopupCommand.SafeSubscribe(OpenNewYearGamePopup, this);
            ViewModel.OpenNewYearSantaPopupCommand.SafeSubscribe(OpenNewYearSantaPopup, this);
            ViewModel.OpenNewYearGameCommand.SafeSubscribe(OpenNewYearGame, this);
            // The popup's NavigateToOrders callback is set on the fragment returned by Show, so
            // the popup can open the orders list itself.
            ViewModel.OrdersHomeViewModel.OpenIssuingZonePopupCommand.SafeSubscribe(parameter =>
            {
                Show<IssuingAreaPopupFragment, IssuingAreaViewModel.Parameter>(parameter).NavigateToOrders = NavigateTo<OrdersFragment>;
            }, this);
            // The dialog flow is async and the subscriber is synchronous, so it runs
            // fire-and-forget.
            ViewModel.OrdersHomeViewModel.OpenIsArrivedPopupCommand.SafeSubscribe(order => OpenIsArrivedDialog(order).SafeFireAndForget(), this);
            ViewModel.OpenOnboardingsCommand.SafeSubscribe(OpenOnboardings, this);
            ViewModel.ReceiveMethodViewModel.OpenFavoritesCommand.SafeSubscribe(_ => NavigateTo<FavoritesFragment>(), this);
            ViewModel.LoyaltyCardViewModel.OpenPurchasesCommand.SafeSubscribe(p => NavigateTo<MyPurchasesFragment, MyPurchasesViewModel.Parameter>(p), this);
            ViewModel.LoyaltyCardViewModel.OpenPointsBurningCommand.SafeSubscribe(_ => NavigateTo<LoyaltyCardPointsExpirationFragment>(), this);
            // MarksBurningUrl is read when the command fires, not when it is subscribed, so the
            // current URL is used.
            ViewModel.LoyaltyCardViewModel.OpenStampsBurningCommand.SafeSubscribe(_ => LaunchSystemBrowser(ViewModel.LoyaltyCardViewModel.MarksBurningUrl), this);
            // Opens the landscape code view and marks the home screen as its origin.
            ViewModel.LoyaltyCardViewModel.OpenCodeCommand.SafeSubscribe(_ => Show<LoyaltyCardPdf417LandscapeFragment, LoyaltyCardQrPreviewViewModel.Parameter>(
                new LoyaltyCardQrPreviewViewModel.Parameter(LoyaltyCardQrPreviewViewModel.OpenedFrom.Home)), this);
        }

        /// <summary>
        /// Every binding and subscription created here is disposed with ViewLifecycleOwner, so a
        /// recreated view gets fresh bindings and none is left on views that no longer exist.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            _swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);

            view.RequireView<CoordinatorLayout>(Resource.Id.home_root);
            var appBar = view.RequireView<AppBarLayout>(Resource.Id.appBarLayout);
            var mainScrollView = view.FindViewById<NestedScrollView>(Resource.Id.scroll_view);
            var snackPanel = view.FindViewById<View>(Resource.Id.progress);
            var retryPanel = view.FindViewById<View>(Resource.Id.error_container);

            var errorTitle = retryPanel.FindViewById<TextView>(Resource.Id.title);
            var errorMessage = retryPanel.FindViewById<TextView>(Resource.Id.message);
            var retryButton = retryPanel.FindViewById<Button>(Resource.Id.action_button);
            var helpButton = retryPanel.RequireView<Button>(Resource.Id.supportButton);

            var priceCheckerButton = view.FindViewById<ImageView>(Resource.Id.priceCheckerButton);

            var searchView = view.FindViewById<TextView>(Resource.Id.search_bar);
            // The receive-method and loyalty-card views bind to their own sub view models under
            // the view lifecycle. The loyalty card also gets this fragment as its parent before
            // binding.
            var receiveMethodSelectView = view.RequireView<ReceiveMethodSelectView>(Resource.Id.receive_method_select);
            receiveMethodSelectView.Bind(ViewModel.ReceiveMethodViewModel, ViewLifecycleOwner);
            var loyaltyCardView = view.RequireView<LoyaltyCardView>(Resource.Id.loyaltyCardView);
            loyaltyCardView.SetParentFragment(this);
            loyaltyCardView.Bind(ViewModel.LoyaltyCardViewModel, ViewLifecycleOwner);

            var userNotificationBannerView = view.FindViewById<UserNotificationBannerView>(Resource.Id.user_notification_banner);
            var waitListNotificationBannerView = view.FindViewById<WaitListNotificationBannerView>(Resource.Id.wait_list_notification_banner);
            var charityTitle = view.FindViewById<TextView>(Resource.Id.charity_title);

            _newYearPlayViewLayout = view.RequireView<ViewGroup>(Resource.Id.new_year_play_view_layout);
            _newYearPlayView = view.RequireView<SkottieAnimationView>(Resource.Id.new_year_play_view);
            _newYearPlayViewImage = view.RequireView<ImageView>(Resource.Id.new_year_play_view_image);

            // Lets OnOffsetChanged turn pull-to-refresh on or off as the app bar collapses.
            appBar.AddOnOffsetChangedListener(this);

            _swipeRefreshLayout.SetColorSchemeResources(Resource.Color.main_green_dark);
            _swipeRefreshLayout.SetOnRefreshListener(this);

            _digitalCatalog = view.FindViewById<ImageView>(Resource.Id.digitalCatalogImageView);

            _seasonOffersList = view.RequireView<RecyclerView>(Resource.Id.season_offers_list);
            // Season offers scroll horizontally. Each cell is bound by OnBindSeasonOffers from the
            // ViewModel.SeasonOffers collection.
            _seasonOffersList.SetLayoutManager(
                new LinearLayoutManager(Context, LinearLayoutManager.Horizontal, false));
            var seasonOffersAdapter = new ObservableRecyclerAdapter<SeasonOfferItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.view_season_offer,
                BindViewHolderDelegate = OnBindSeasonOffers,
                DataSource = ViewModel.SeasonOffers
            };
            _seasonOffersList.SetAdapter(seasonOffersAdapter);

            var seasonOffersTitle = view.RequireView<TextView>(Resource.Id.season_offers_title);
            // The title is set once here. Only its visibility is bound below.
            seasonOffersTitle.Text = ViewModel.SeasonOffersTitle;

            var repeatCompletedOrderView = view.RequireView<View>(Resource.Id.repeatCompletedOrderView);
            var repeatCompletedOrderText = view.RequireView<TextView>(Resource.Id.repeatCompletedOrderText);

            var firstSlider = view.FindViewById<SliderView>(Resource.Id.firstSliderView);
            var secondSlider = view.FindViewById<SliderView>(Resource.Id.secondSliderView);
            var thirdSlider = view.FindViewById<SliderView>(Resource.Id.thirdSliderView);

            // Each slider gets its sizing, endless adapter and autoscroller. The scrollers are
            // collected so the lifecycle hooks can start and stop all three together.
            var firstPagerScroller = SetupBannerPager(firstSlider);
            var secondPagerScroller = SetupBannerPager(secondSlider);
            var thirdPagerScroller = SetupBannerPager(thirdSlider);
            _sliderScrollers.Add(firstPagerScroller);
            _sliderScrollers.Add(secondPagerScroller);
            _sliderScrollers.Add(thirdPagerScroller);

            // Maps the view-model state to the one panel that shows: Default shows the refreshable
            // content, Loading the progress panel and Error the retry panel. The State binding
            // below keeps the switch in step.
            var viewSwitch = new VisibilitySwitch.VisibilitySwitch<VisualState>(ViewModel.State)
                {
                    {VisualState.Default, _swipeRefreshLayout},
                    {VisualState.Loading, snackPanel},
                    {VisualState.Error, retryPanel},
                };

            // Both tap and long press open the search screen through OnOpenSearch.
            searchView.SetOnClickListener(new ViewOnClickListener(OnOpenSearch));
            searchView.SetOnLongClickListener(new ViewOnLongClickListener(OnOpenSearch));
            // Placeholder and card titles are set once, not bound, so later view-model changes to
            // them are not shown.
            searchView.Text = ViewModel.SearchPlaceholder;

            var goToShopsCard = view.FindViewById<ViewGroup>(Resource.Id.shops_card);
            var goToShopsCardTextView = goToShopsCard.RequireView<TextView>(Resource.Id.shops_card_text);
            goToShopsCardTextView.Text = ViewModel.ShopsCardTitle;

            var suggestionCard = view.FindViewById<ViewGroup>(Resource.Id.suggestion_card);
            var suggestionCardTextView = suggestionCard.RequireView<TextView>(Resource.Id.suggestion_card_text);
            suggestionCardTextView.Text = ViewModel.SuggestionCardTitle;

            var salesAndNewsCard = view.FindViewById<ViewGroup>(Resource.Id.sales_and_news_card);
            var salesAndNewsCardTextView = salesAndNewsCard.RequireView<TextView>(Resource.Id.sales_and_news_card_text);
            salesAndNewsCardTextView.Text = ViewModel.SalesAndNewsCardTitle;

            var homeOrdersBlock = view.FindViewById<ConstraintLayout>(Resource.Id.home_orders_block);
            var homeOrderCard = view.FindViewById<CardView>(Resource.Id.home_orders_card);
            var openOrdersButton = view.FindViewById<LinearLayout>(Resource.Id.all_orders_button);
            var repeatOrderButton = view.FindViewById<LinearLayout>(Resource.Id.order_repeat_button);

            // Orders by self
            var recommendationsView = view.FindViewById<RecommendationsView>(Resource.Id.recommendations_view);
            // Sets up the orders list, the last-order block and the game banner. They run after
            // their views exist and before the main binding below.
            SetupOrdersBySelfBlock(view);
            SetupOrderBlock(view);
            SetupGameView();

            // Entries written as "view property == view-model expression" keep the view in step
            // with the view model. Method-call entries such as the banner Bind calls run again
            // when the values they read change. Entries of the form (view, event name, action) run
            // the action on that event. The orders block shows when there is a last order or the
            // orders list has loaded, while the order card needs a last order.
            new EBind.EBinding
            {
                { () => priceCheckerButton.Visibility == ViewModel.IsPriceCheckerEnabled.ToVisibility() },
                EBind.EqualityFlag.OneWay,
                { () => _seasonOffersList.Visibility == ViewModel.SeasonOffersVisible.ToVisibility() },
                { () => seasonOffersTitle.Visibility == ViewModel.SeasonOffersVisible.ToVisibility() },
                { () => repeatCompletedOrderView.Visibility == ViewModel.OrdersHomeViewModel.HasLastCompletedOrder.ToVisibility() },
                { () => repeatCompletedOrderText.Text == ViewModel.OrdersHomeViewModel.RepeatCompletedOrderText },
                { () => userNotificationBannerView.Visibility == Converter.BoolToVisible(ViewModel.UserNotificationBanner != null) },
                { () => userNotificationBannerView.Bind(ViewModel.UserNotificationBanner) },
                { () => waitListNotificationBannerView.Visibility == Converter.BoolToVisible(ViewModel.WaitListNotificationBanner.Visible) },
                { () => waitListNotificationBannerView.Bind(ViewModel.WaitListNotificationBanner, ViewLifecycleOwner) },
                { () => errorTitle.Text == ViewModel.ErrorTitle },
                { () => errorMessage.Text == ViewModel.ErrorMessage },
                { () => viewSwitch.State == ViewModel.State },

                { () => homeOrdersBlock.Visibility == Converter.BoolToVisible(
                    ViewModel.OrdersHomeViewModel.LastOrder != null
                    || ViewModel.OrdersHomeViewModel.IsOrdersListLoaded) },
                { () => homeOrderCard.Visibility == Converter.BoolToVisible(ViewModel.OrdersHomeViewModel.LastOrder != null) },
                { () => charityTitle.Text == ViewModel.CharityTitle },
                { () => charityTitle.Visibility == ViewModel.CharityTitleVisible.ToVisibility() },
                { retryButton, nameof(retryButton.Click), ViewModel.OnRetry },
                { helpButton, nameof(helpButton.Click), () => Show<LoyaltyCardPdf417PortraitFragment>() },
                { priceCheckerButton, nameof(priceCheckerButton.Click), ViewModel.OnPriceCheckerClicked },
                { goToShopsCard, nameof(goToShopsCard.Click), ViewModel.OnOpenShopListClicked },
                { salesAndNewsCard, nameof(salesAndNewsCard.Click), ViewModel.OnOpenSalesAndNewsClicked },
                { suggestionCard, nameof(suggestionCard.Click), ViewModel.MyOffersClicked },
                { openOrdersButton, nameof(openOrdersButton.Click), ViewModel.OpenOrders },
                { homeOrderCard, nameof(homeOrderCard.Click), ViewModel.OrdersHomeViewModel.OpenDetails },
                { repeatOrderButton, nameof(repeatOrderButton.Click), () => ViewModel.OrdersHomeViewModel.RepeatOrder() },
                { repeatCompletedOrderView, nameof(repeatCompletedOrderView.Click), ViewModel.OrdersHomeViewModel.RepeatLastCompletedOrderCommand.Trigger },
                { _newYearPlayView, nameof(_newYearPlayView.Click), ViewModel.OnPlayTap },
                { _newYearPlayViewImage, nameof(_newYearPlayViewImage.Click), ViewModel.OnPlayTap },
                { _digitalCatalog, nameof(_digitalCatalog.Click), () => ViewModel.OnBannerClicked(ViewModel.DigitalCatalogBanner) }
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);

            // StartWith applies the current banner at once, then each later change reapplies it.
            ViewModel
                .OnPropertyChanges(x => x.DigitalCatalogBanner)
                .StartWith(ViewModel.DigitalCatalogBanner)
                .SafeSubscribe(SetupDigitalCatalog, ViewLifecycleOwner);

            // Each slider listens only to its own banner list, so changing one list resets only
            // that carousel through SyncBanners.
            ViewModel
                .OnPropertyChanges(x => x.FirstSlider)
                .StartWith(ViewModel.FirstSlider)
                .SafeSubscribe(newBanners => SyncBanners(newBanners, firstSlider), ViewLifecycleOwner);

            ViewModel
                .OnPropertyChanges(x => x.SecondSlider)
                .StartWith(ViewModel.SecondSlider)
                .SafeSubscribe(newBanners => SyncBanners(newBanners, secondSlider), ViewLifecycleOwner);

            ViewModel
                .OnPropertyChanges(x => x.ThirdSlider)
                .StartWith(ViewModel.ThirdSlider)
                .SafeSubscribe(newBanners => SyncBanners(newBanners, thirdSlider), ViewLifecycleOwner);

            ViewModel
                .OpenPriceChecker
                .SafeSubscribe(_ => NavigateTo<PriceCheckerFragment>(), ViewLifecycleOwner);

            ViewModel
                .OnNavigateOrders
                .SafeSubscribe(_ => NavigateTo<OrdersFragment>(), ViewLifecycleOwner);

            ViewModel
                .OrdersHomeViewModel
                .NavigateToOrderDetailsCommand
                .SafeSubscribe(NavigateTo<OrderDetailsFragment, OrderDetailsViewModel.Parameter>, ViewLifecycleOwner);

            // Opening the cart switches the bottom tab instead of pushing a fragment.
            ViewModel
                .OrdersHomeViewModel
                .OnOpenCartCommand
                .SafeSubscribe(_ => NavigateToTab(Resource.Id.basket_tabbar_item), ViewLifecycleOwner);

            ViewModel
                .OpenPaymentCommand
                .SafeSubscribe(NavigateTo<CheckoutWebViewFragment, CheckoutWebViewModel.Parameter>, ViewLifecycleOwner);

            ViewModel
                .SeasonOffersScrollCommand
                .SafeSubscribe(_ =>
                {
                    // Returns the horizontal offers list to its first item whenever the view model
                    // asks.
                    _seasonOffersList.ScrollToPosition(0);
                }, ViewLifecycleOwner);

            ViewModel
                .RefreshDoneCommand
                .SafeSubscribe(_ => _swipeRefreshLayout.Refreshing = false,
                    ViewLifecycleOwner);

            ViewModel.Recommendations
                .ShowQtyDialogCommand
                .SafeSubscribe(ShowQtyRecommendationsInputDialog, ViewLifecycleOwner);

            // The recommendations view is tied to the main scroll view and the view lifecycle.
            recommendationsView.SetupWithScrollView(
                ViewModel,
                ViewModel.Recommendations,
                ViewLifecycleOwner,
                mainScrollView);

            // The null-conditional skips the padding if the inner list is not found. The values
            // are in dp, not pixels.
            recommendationsView
                .FindViewById(Resource.Id.recommendations_list)
                ?.SetPaddingDp(20, 5, 20, 10);

            ViewModel
                .Recommendations
                .ShowAllCommand
                .SafeSubscribe(NavigateTo<StaticProductListFragment,
                    StaticProductListViewModel.Parameter>, ViewLifecycleOwner);

            ViewModel.Recommendations.NavigateToProductCommand.SafeSubscribe(
                NavigateTo<ProductDetailsFragment, ProductDetailsViewModel.Parameter>,
                ViewLifecycleOwner);

            ViewModel.Recommendations.OpenReviewsCommand.SafeSubscribe(
                p => NavigateTo<ProductReviewsFragment, ProductReviewsViewModel.Parameter>(p),
                ViewLifecycleOwner);

            ViewModel
                .OpenMyOffersCommand
                .SafeSubscribe(_ => NavigateTo<MyOffersFragment>(), ViewLifecycleOwner);
        }

        /// <summary>
        /// The queue resumes only while the fragment is visible, so a hidden home tab does not show
        /// popups. Carousels start and the notification permission check runs on every start.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            if (!IsHidden)
            {
                ResumeQueueManager();
            }

            StartCarouselsScrolling();
            RequestNotificationPermission();
        }

        /// <summary>
        /// Mirrors OnStart: the queue pauses only if it was resumed, that is, if the fragment is
        /// not hidden.
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();

            if (!IsHidden)
                _queueManager.OnPause();

            StopCarouselsScrolling();
        }

        /// <summary>
        /// Repeated calls with the same value return before the base call, so the queue and
        /// carousels are never paused or resumed twice in a row.
        /// </summary>
        public override void OnHiddenChanged(bool hidden)
        {
            if (_hidden == hidden)
            {
                return;
            }

            _hidden = hidden;
            
            base.OnHiddenChanged(hidden);

            if (hidden)
            {
                _queueManager.OnPause();
                StopCarouselsScrolling();
            }
            else
            {
                ResumeQueueManager();
                StartCarouselsScrolling();
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // The base call comes first, then the scrollers are dropped. Without the clear, the
            // next OnViewCreated would add three more scrollers next to the stale ones still
            // driving destroyed pagers.
            _sliderScrollers.Clear();
        }

        /// <summary>
        /// Before resuming, this removes queued popups the admin context says were already shown,
        /// so returning to the screen does not show a tooltip or the Santa popup a second time.
        /// </summary>
        private void ResumeQueueManager()
        {
            if (_adminContext.ShowedTooltipThisSession)
                _queueManager.RemoveFromQueue<TooltipFragment>();

            if (_adminContext.ShowedGameAnimationPopup)
                _queueManager.RemoveFromQueue<SantaPopupDialogFragment>();

            _queueManager.OnResume();
        }

        /// <summary>
        /// The list starts hidden and becomes visible only once IsOrdersListLoaded is true. Its
        /// data source is bound to OrdersHomeViewModel.Orders.
        /// </summary>
        private void SetupOrdersBySelfBlock(View view)
        {
            var ordersRecyclerView = view.FindViewById<EndlessRecyclerView>(Resource.Id.ordersRecyclerView);
            ordersRecyclerView.Visibility = ViewStates.Gone;

            ordersRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));

            var purchasesAdapter = new ObservableRecyclerAdapter<PendingOrderViewModel, CachingViewHolder>
            {
                CreateViewHolderDelegate = CreateViewHolderDelegate,
                GetItemViewTypeDelegate = GetItemViewTypeDelegate,
                BindViewHolderDelegate = BindViewHolderDelegate
            };
            ordersRecyclerView.SetAdapter(purchasesAdapter);

            new EBind.EBinding
            {
                { () => purchasesAdapter.DataSource == ViewModel.OrdersHomeViewModel.Orders },
                { () => ordersRecyclerView.Visibility == Converter.BoolToVisible(ViewModel.OrdersHomeViewModel.IsOrdersListLoaded)}
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        /// <summary>
        /// Only the item_home_orders layout is supported, and any other id throws.
        /// GetItemViewTypeDelegate always returns that layout, so every row gets a
        /// MultiOrdersHomeItemViewHolder.
        /// </summary>
        private CachingViewHolder CreateViewHolderDelegate(ViewGroup recyclerView, int cellLayoutId)
        {
            View view = LayoutInflater.Inflate(cellLayoutId, recyclerView, false);

            if (cellLayoutId == Resource.Layout.item_home_orders)
            {
                return new MultiOrdersHomeItemViewHolder(view, Context, ViewModel);
            }

            throw new NotImplementedException($"Cannot resolve any ViewHolder for {cellLayoutId} cell layout id");
        }

        private int GetItemViewTypeDelegate(int position) => Resource.Layout.item_home_orders;

        /// <summary>
        /// Holders of other types are left unbound. The disposable passed in belongs to this row
        /// binding.
        /// </summary>
        private void BindViewHolderDelegate(CachingViewHolder holder, PendingOrderViewModel model, int position,
            CompositeDisposable disposable)
        {
            if (holder is MultiOrdersHomeItemViewHolder ordersHomeItemViewHolder)
            {
                ordersHomeItemViewHolder.DoBind(model, disposable);
            }
        }

        /// <summary>
        /// The binding calls Bind again whenever LastOrder changes. The dialog callback reads
        /// LastOrder when it fires, so it uses the order current at that moment.
        /// </summary>
        private void SetupOrderBlock(View view)
        {
            var ordersBlockTitle = view.RequireView<TextView>(Resource.Id.home_orders_title);
            ordersBlockTitle.Text = ViewModel.OrdersHomeViewModel.OrdersBlockTitle;

            _ordersBlockViewHandler = new OrdersBlockViewHandler(view);
            new EBind.EBinding
            {
                { () => _ordersBlockViewHandler.Bind(ViewModel.OrdersHomeViewModel.LastOrder, ViewLifecycleOwner,
                    _ => OpenIsArrivedDialog(ViewModel.OrdersHomeViewModel.LastOrder)) }
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        /// <summary>
        /// Evaluated once per view creation. A non-blank image URL shows a static image, otherwise
        /// the animation is loaded from its URL. The unused view is made Invisible rather than
        /// Gone, so it keeps its space in the layout.
        /// </summary>
        private void SetupGameView()
        {
            _newYearPlayViewLayout.Visibility = ViewModel.GameBannerEnabled.ToVisibility();

            if (!ViewModel.GameBannerEnabled)
                return;

            if (string.IsNullOrWhiteSpace(ViewModel.GameBannerImageUrl))
            {
                _newYearPlayView.FromUrl(ViewModel.GameBannerAnimationUrl, "game_banner_lottie_animation");
                _newYearPlayView.Visibility = ViewStates.Visible;
                _newYearPlayViewImage.Visibility = ViewStates.Invisible;
            }
            else
            {
                _newYearPlayViewImage.FromUrl(ViewModel.GameBannerImageUrl);
                _newYearPlayViewImage.Visibility = ViewStates.Visible;
                _newYearPlayView.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Slide height is the screen width minus the pager's horizontal padding, divided by
        /// 2.1612904. For example, 1080 px wide with 40 px padding on each side gives 1000 /
        /// 2.1612904 ≈ 462.7, so the height is 462 px. The height goes on the touch-listener
        /// wrapper, and the pager fills it.
        /// </summary>
        private ViewPager2AutoScroller SetupBannerPager(SliderView slider)
        {
            var slideHeight = (Resources!.DisplayMetrics!.WidthPixels - slider.ViewPager.PaddingStart - slider.ViewPager.PaddingEnd) / 2.1612904f;
            var touchListener = slider.TouchListener;
            var bannersPager = slider.ViewPager;

            var layoutParams = touchListener.LayoutParameters;
            layoutParams!.Height = (int)slideHeight;
            touchListener.LayoutParameters = layoutParams;
            touchListener.RequestLayout();

            // The endless adapter needs at least 3 items to loop. Adapter positions differ from
            // data indexes, so RealPosition maps them back.
            var adapter = new EndlessRecyclerAdapter<BannerItemViewModel>
            {
                MinItemsForEndless = 3,
                CellLayoutId = Resource.Layout.item_home_banner,
                BindViewHolderDelegate = OnBindBanner
            };

            // Keeps two pages on each side laid out and leaves a 10 dp gap between pages.
            bannersPager.OffscreenPageLimit = 2;
            bannersPager.SetPageTransformer(new MarginPageTransformer(Converter.DpToPx(10f)));
            bannersPager.Adapter = adapter;

            // The interval comes from the view model, in seconds. After a touch, autoscroll waits
            // 3 seconds before resuming, and it starts from the adapter's first real item.
            var autoscroll = new ViewPager2AutoScroller(bannersPager)
            {
                Interval = TimeSpan.FromSeconds(ViewModel.BannerAutoscrollDelay),
                InterruptedDelay = TimeSpan.FromSeconds(3),
                InitialPosition = () => adapter.FirstItemAdapterPosition
            };

            // Routing touches through the autoscroller lets user swipes interrupt it.
            touchListener.AddTouchListener(autoscroll);

            // On page selection, the indicator moves to the real data index. While scrolling, an
            // offset below 0.2 means the page is nearly settled, so that banner is reported as
            // shown. The Count check keeps the index inside the data source.
            bannersPager.RegisterOnPageChangeCallback(new ViewPager2OnPageChangeCallback(
                position =>
                {
                    var realPosition = adapter.RealPosition(position);
                    slider.Indicator.AnimatePageSelected(realPosition);
                },
                (position, positionOffset, _) =>
                {
                    var adapter = (EndlessRecyclerAdapter<BannerItemViewModel>?)bannersPager?.Adapter;
                    var realPosition = adapter.RealPosition(position);

                    if (positionOffset < 0.2f && adapter is not null && adapter.DataSource.Count > realPosition)
                        ViewModel.BannerShownCommand.Trigger(adapter.DataSource[realPosition]!);
                },
                null));

            return autoscroll;
        }

        /// <summary>
        /// The click binding goes into the per-row disposable, so a recycled holder drops the
        /// previous banner's click handler when it is rebound.
        /// </summary>
        private void OnBindBanner(CachingViewHolder holder, BannerItemViewModel model, int position,
           CompositeDisposable disposable)
        {
            holder.FindCachedView<ImageView>(Resource.Id.image)!
                .FromUrl(model.ImageUrl);

            new EBind.EBinding
            {
                { holder.ItemView, nameof(holder.ItemView.Click), () => ViewModel.OnBannerClicked(model) }
            }.AddTo(disposable);
        }

        /// <summary>
        /// An empty list hides the slider and leaves the adapter unchanged. Otherwise the data is
        /// replaced and the pager jumps, without animation, to the first real item. The indicator
        /// appears only for two or more banners: one banner shows no dots, four show four dots with
        /// the first selected.
        /// </summary>
        private static void SyncBanners(IReadOnlyList<BannerItemViewModel> newBanners, SliderView slider)
        {
            var hasSlides = newBanners.Count > 0;
            var needIndicator = newBanners.Count > 1;

            slider.Visibility = Converter.BoolToVisible(hasSlides);

            if (hasSlides is false)
            {
                return;
            }
            
            var adapter = (EndlessRecyclerAdapter<BannerItemViewModel>)slider.ViewPager!.Adapter!;
            adapter.DataSource = newBanners;
            slider.ViewPager.SetCurrentItem(adapter.FirstItemAdapterPosition, false);

            var indicator = slider.Indicator;
            indicator.Visibility = Converter.BoolToVisible(needIndicator);
            if (needIndicator)
            {
                indicator.CreateIndicators(adapter.DataSource.Count, 0);
            }
        }

        /// <summary>
        /// Both act only on scrollers from the current view, which are the ones OnViewCreated
        /// added.
        /// </summary>
        private void StartCarouselsScrolling() =>
            _sliderScrollers.ForEach(x => x.Start());

        private void StopCarouselsScrolling() =>
            _sliderScrollers.ForEach(x => x.Stop());

        /// <summary>
        /// Enqueued, so it is shown in turn with the other queued popups.
        /// </summary>
        private void OpenSoftUpdate()
        {
            _queueManager.Show<SoftUpdateFragment>();
        }

        /// <summary>
        /// The notification permission needs a runtime request only on Android 13 (API 33) and
        /// later. Nothing happens if it is already granted. When the system says a rationale should
        /// be shown, no request is made here.
        /// </summary>
        private void RequestNotificationPermission()
        {
            if (!OperatingSystem.IsAndroidVersionAtLeast(33))
            {
                return;
            }

            if (ContextCompat.CheckSelfPermission(Context, Manifest.Permission.PostNotifications) == Permission.Granted)
            {
                return;
            }

            if (ShouldShowRequestPermissionRationale(Manifest.Permission.PostNotifications) == false)
            {
                RequestPermissions(new[] { Manifest.Permission.PostNotifications }, 865);
            }
        }

        /// <summary>
        /// Only an Ok answer continues. The arrival call runs fire-and-forget, and the confirmation
        /// popup is shown only when the current activity is an AppCompatActivity.
        /// </summary>
        private async Task OpenIsArrivedDialog(PendingOrderViewModel order)
        {
            var agree = await ShowAutoDialog(order);

            if (agree != AgreeState.Ok)
                return;

            if (Platform.CurrentActivity is AppCompatActivity)
            {
                ViewModel.OnIAmHereWithAuto().SafeFireAndForget();
                Show<AlreadyBringingPopupFragment>();
            }
        }

        /// <summary>
        /// Without an AppCompatActivity, no dialog is shown and Canceled is returned, so
        /// OpenIsArrivedDialog stops.
        /// </summary>
        private Task<AgreeState> ShowAutoDialog(OrderItemViewModel order)
        {
            if (Platform.CurrentActivity is AppCompatActivity)
            {
                var parameter = new AskIsPersonArrivedViewModel.Parameter(order.OrderId);
                var task = Show<AskIsPersonArrivedFragment, AskIsPersonArrivedViewModel.Parameter>(parameter);
                return task.Execute();
            }

            return Task.FromResult(AgreeState.Canceled);
        }

        /// <summary>
        /// Tells the view model first, then adds the search results on the parent manager with a
        /// back-stack entry, so Back returns to home.
        /// </summary>
        private void OnOpenSearch(View obj)
        {
            ViewModel.OnSearchClicked();
            ParentFragmentManager.BeginTransaction()
                .Add<SearchProductsResultFragment>(this)!
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// The personalized greeting and game popups go through the queue, so they follow its pause
        /// and resume rules.
        /// </summary>
        private void OpenPersonalizedGreeting(Unit _)
        {
            _queueManager.Show<LoyaltyPersonalizedGreetingFragment>();
        }
        
        private void OpenNewYearGamePopup(Unit _)
        {
            _queueManager.Show<NewYearGamePopupDialogFragment>();
        }

        private void OpenNewYearSantaPopup(SantaPopupDialogViewModel.Parameter parameter)
        {
            _queueManager.Show<SantaPopupDialogFragment>(parameter);
        }

        /// <summary>
        /// The game screen is added on top with a back-stack entry, not enqueued, so it opens at
        /// once.
        /// </summary>
        private void OpenNewYearGame(Unit _)
        {
            ParentFragmentManager.BeginTransaction()
                .Add<NewYearGameFragment>(this)
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// Does nothing if the activity or its bottom navigation is missing. Setting SelectedItemId
        /// selects the tab the same way a tap would.
        /// </summary>
        private void NavigateToTab(int resourceId)
        {
            var bottomNavigationView = this.Activity?.FindViewById<Google.Android.Material.BottomNavigation.BottomNavigationView>(Resource.Id.tabbar_view);
            if (bottomNavigationView is null)
                return;

            bottomNavigationView.SelectedItemId = resourceId;
        }

        /// <summary>
        /// The parameter is converted to a navigation bundle before being enqueued.
        /// </summary>
        private void OpenOnboardings(OnboardingsViewModel.Parameter parameter)
        {
            _queueManager.Show<OnboardingsFragment>(parameter.ToNavBundle());
        }

        /// <summary>
        /// The tooltip is anchored to the home root and scrolls the main scroll view to reach each
        /// target. It is enqueued rather than shown, so ResumeQueueManager can drop it once
        /// ShowedTooltipThisSession is set.
        /// </summary>
        private void ShowTooltip(TooltipViewModel.Parameter parameter)
        {
            // Each tooltip target is listed with its vertical offset. The price checker entry also
            // takes an extra offset of 12. All targets share the same scroll target.
            new TooltipBuilder()
                .AddView(Resource.Id.last_order_card, TooltipTargetType.OrderCard, 0, scrollTargetId: Resource.Id.content)
                .AddView(Resource.Id.container_search, TooltipTargetType.Search, -8, scrollTargetId: Resource.Id.content)
                .AddView(Resource.Id.pickup_method, TooltipTargetType.ReceiveMethod, -8, scrollTargetId: Resource.Id.content)
                .AddView(Resource.Id.ecard_block, TooltipTargetType.LoyaltyCard, -8, scrollTargetId: Resource.Id.content)
                .AddView(Resource.Id.layout_season_offers, TooltipTargetType.SeasonOffers, -8, scrollTargetId: Resource.Id.content)
                .AddView(Resource.Id.card_repeat_order, TooltipTargetType.RepeatOrder, -8, scrollTargetId: Resource.Id.content)
                .AddView(Resource.Id.priceCheckerButton, TooltipTargetType.PriceChecker, -8, 12, scrollTargetId: Resource.Id.content)
                .SetScrollView(Resource.Id.scroll_view)
                .SetTargetView(Resource.Id.home_root)
                .ShowInQueue(_queueManager, parameter);
        }

        /// <summary>
        /// Extra promotions are enqueued with their parameter, like the other popups.
        /// </summary>
        private void OpenExtraPromotion(ExtraPromotionViewModel.Parameter promotion)
        {
            _queueManager.Show<Promotions.ExtraPromotions.ExtraPromotionFragment>(promotion);
        }

        #region SwipeRefreshLayout.IOnRefreshListener

        /// <summary>
        /// Starts a refresh. The spinner stops only when RefreshDoneCommand fires.
        /// </summary>
        void SwipeRefreshLayout.IOnRefreshListener.OnRefresh()
        {
            ViewModel.RefreshCommand.Trigger();
        }

        #endregion

        /// <summary>
        /// Visibility follows DigitalCatalogVisible, not whether the item is null. A null item
        /// leaves the previously loaded image in place.
        /// </summary>
        private void SetupDigitalCatalog(BannerItemViewModel? item)
        {
            _digitalCatalog.Visibility = Converter.BoolToVisible(ViewModel.DigitalCatalogVisible);
            if (item is not null)
            {
                _digitalCatalog.FromUrl(item.ImageUrl);
            }
        }
        
        #region Season Offers

        /// <summary>
        /// The click binding goes into the per-row disposable, so rebinding a recycled cell
        /// replaces its handler.
        /// </summary>
        private void OnBindSeasonOffers(CachingViewHolder holder, SeasonOfferItemViewModel model, int position, CompositeDisposable disposable)
        {
            var offerImageView = holder.RequireCachedView<ImageView>(Resource.Id.season_offer_image);
            offerImageView.FromUrl(model.ImageUrl);

            new EBind.EBinding
            {
                { holder.ItemView, nameof(holder.ItemView.Click), () => ViewModel.SeasonOfferClickCommand.Trigger(model) }
            }.AddTo(disposable);
        }

        #endregion

        /// <summary>
        /// Pull-to-refresh is enabled only while the app bar is fully expanded, at offset 0. Any
        /// collapse, such as an offset of -40, disables it.
        /// </summary>
        public void OnOffsetChanged(AppBarLayout? appBarLayout, int verticalOffset)
        {
            _swipeRefreshLayout.Enabled = verticalOffset == 0;
        }

        /// <summary>
        /// Reuses the product cell's quantity dialog for recommended products.
        /// </summary>
        private void ShowQtyRecommendationsInputDialog(ProductItemViewModel vm)
        {
            ProductItemViewHolder.ShowQtyInputDialog(vm, LayoutInflater, Context);
        }

        /// <summary>
        /// Holds the last-order block's views and rebinds them to each new order view model.
        /// Everything from the previous Bind is collected in _disposables and cleared first.
        /// </summary>
        private class OrdersBlockViewHandler
        {
            private readonly ImageView _icon;
            private readonly Button _readyButton;
            private readonly TextView _storeTextView;
            private readonly LastOrderHeaderLayout _header;
            private readonly CompositeDisposable _disposables = new CompositeDisposable();

            public OrdersBlockViewHandler(View parent)
            {
                _readyButton = parent.RequireView<Button>(Resource.Id.orders_ready_button);
                _icon = parent.RequireView<ImageView>(Resource.Id.drive_icon);
                _header = parent.RequireView<LastOrderHeaderLayout>(Resource.Id.header);
                _storeTextView = parent.RequireView<TextView>(Resource.Id.orders_store);
            }

            /// <summary>
            /// A null order only clears the old bindings and binds nothing new, so the views keep
            /// their last values. Each subscription is tied to the lifecycle and is also added to
            /// _disposables for the next Bind to clear.
            /// </summary>
            public void Bind(LastOrderViewModel? vm, ILifecycleOwner lifecycleOwner,
                Func<Unit, Task> openIsArrivedDialog)
            {
                _disposables.Clear();

                if (vm is null)
                {
                    return;
                }

                // Debouncing means repeated taps on the ready button start at most one dialog flow
                // at a time, depending on PerformDebouncingTask.
                vm.OpenIsArrivedDialogCommand
                    .PerformDebouncingTask(openIsArrivedDialog)
                    .Subscribe()
                    .AutoDisposeOnDestroy(lifecycleOwner)
                    .AddTo(_disposables);

                // The icon is chosen from the receiving method. Clicking the ready button triggers
                // the same command that runs the debounced dialog above.
                new EBind.EBinding
                {
                    { () => _readyButton.Text == vm.ReadyToReceiveDriveText },
                    { () => _icon.SetImageResource(ReceiveMethodConverter.FromReceiveMethodToIcon(vm.ReceivingMethod))},
                    { () => _storeTextView.Text == vm.StoreName },
                    { () => _header.Bind(vm.HeaderViewModel) },
                    { () => _readyButton.Visibility == Converter.BoolToVisible(vm.IsReadyToReceiveButtonVisible) },

                    { _readyButton, nameof(_readyButton.Click), vm.OpenIsArrivedDialogCommand.Trigger }
                }.AutoDisposeOnDestroy(lifecycleOwner).AddTo(_disposables);
            }
        }
    }
}
