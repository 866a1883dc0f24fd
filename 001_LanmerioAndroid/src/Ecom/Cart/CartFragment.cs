/*
 * Drives the cart screen from a CartScreenViewModel. It routes the view model's navigation and
 * dialog commands to this fragment's handlers and looks up every cart view once the layout exists.
 * It then hands the views to SetupBinding and SetupRecyclerViews and wires two recommendation
 * strips, one for a filled cart and one for an empty cart. Handlers subscribed in OnCreate take
 * the fragment as owner, while those made in OnViewCreated take ViewLifecycleOwner because they
 * are made again whenever the view is rebuilt. OnDestroyView drops the view references.
 */
using System;
using AsyncAwaitBestPractices;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Ecom.Cart;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Profile;
using Lanmerio.Android.Recommendations;
using Lanmerio.Android.Reviews;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.Profile.Orders;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Google.Android.Material.BottomNavigation;
using System.Reactive;

using Activity = Android.App.Activity;

namespace Lanmerio.Android.Ecom.Cart;


internal sealed partial class CartFragment : BaseFragment<CartScreenViewModel>
{
    /// <summary>
    /// Injected through the constructor and held for the fragment's whole lifetime; unlike the view
    /// fields below, it is not cleared in OnDestroyView.
    /// </summary>
    private readonly FragmentFactory _fragmentFactory;

    private TextView _toolbarItemCount;
    private TextView _toolbarClearButton;
    private NestedScrollView _emptyScrollView;
    /// <summary>
    /// Three alternative roots for the default, error and loading states of the screen.
    /// </summary>
    private ConstraintLayout _defaultLayout, _errorLayout, _progressLayout;
    private LinearLayoutWithClickIntercept _mainLayout;
    private NestedScrollView _scrollView;

    private ReceiveMethodSelectView _receiveMethodView;

    private TextView _emptyToolbarTitle, _emptyTitle;
    private Button _goToCatalogButton;
    private Button _goToFavoritesButton;
    private TextView _cartRetryTitle;
    private View _retryLastOrderButton;
    private TextView _minPriceOrderText;

    /// <summary>
    /// Snack-style banners for the bonus message, the adult-goods warning and the overweight
    /// warning, each looked up by its own resource id.
    /// </summary>
    private SnackView _warningSnack, _adultWarningSnackView, _overweightSnack;

    /// <summary>
    /// One shared filter that caps text input at 255 characters; it is readonly and not tied to the
    /// view, so it survives view recreation.
    /// </summary>
    private readonly global::Android.Text.IInputFilter _lengthFilter = new InputFilterLengthFilter(255);

    private RecyclerView _itemsRecyclerView;
    private LinearLayout _reservedItemsContainerLinearLayout;
    private RecyclerView _reservedItemsRecyclerView;
    /// <summary>
    /// Adapters are typed by the view model each row shows: cart items, reserved items, discount
    /// lines and unavailable items. Every adapter field is nulled in OnDestroyView alongside its
    /// RecyclerView.
    /// </summary>
    private ObservableRecyclerAdapter<CartItemViewModel, CachingViewHolder> _itemsAdapter;
    private ObservableRecyclerAdapter<CartItemViewModel, CachingViewHolder> _reservedItemsAdapter;
    private ObservableRecyclerAdapter<DiscountItemViewModel, CachingViewHolder> _discountsAdapter;

    private ConstraintLayout _itemsUnavailableHeader;
    private TextView _itemsUnavailableHeaderText;
    private TextView _showReplacementButton;
    private RecyclerView _itemsUnavailableRecyclerView;
    private ObservableRecyclerAdapter<CartItemUnavailableViewModel, CachingViewHolder> _itemsUnavailableAdapter;

    private TextView _totalHeader;
    private TextView _totalItemsPriceText;
    private TextView _totalItemsPrice;

    private TextView _totalCartItemsPriceText;
    private TextView _totalCartItemsPrice;
    private TextView _totalReservedItemsPriceText;
    private TextView _totalReservedItemsPrice;

    private View _expandedPriceTopDividerView, _expandedPriceBottomDividerView;
    private TextView _totalDiscountTitle;
    private TextView _totalDiscount;
    private TextView _promocodeDiscountTitle;
    private TextView _promocodeDiscount;
    private RecyclerView _discountItems;

    private TextView _totalOrderPriceText;
    private TextView _totalItemCountText;
    private TextView _totalOrderPrice;
    private TextView _totalOrderWeightText;
    private TextView _totalOrderWeight;

    private TextView _deliveryPriceText;
    private TextView _deliveryPrice;
    private ImageView _deliveryInfo;

    private TextView _totalPriceText;
    private TextView _totalPrice;

    private TextView _totalPriceOnButton;
    private TextView _countAndWeight;
    private TextView _goToCheckoutText;

    private ViewGroup _buttonContentView;

    private ProgressBar _receiveMethodProgress;
    private TextView _receiveMethodProgressText;
    private TextView _receiveMethodProgressDescription;
    private View _receiveMethodProgressMask;
    private Button _goToCheckoutButton;
    private TextView _deliveryOrderDetails;

    private TextView _errorTitle;
    private TextView _errorMessage;
    private AndroidX.AppCompat.Widget.AppCompatButton _retryButton;

    private Button _showQrButton;

    private View _loyaltyInfoView;
    private TextView _loyaltyTextView;

    private TextView _progressCartTitle;

    private View _delayedCashbackSnack;
    private TextView _delayedCashbackText;

    private BottomNavigationView _bottomNavigation;

    /// <summary>
    /// The view model is not built here; the factory delegate goes to BaseFragment, which receives
    /// this fragment as the Fragment argument.
    /// </summary>
    public CartFragment(Func<Fragment, CartScreenViewModel> newViewModel, FragmentFactory fragmentFactory) : base(newViewModel)
    {
        _fragmentFactory = fragmentFactory;
    }

    /// <summary>
    /// Tells BaseFragment which layout resource makes up this screen.
    /// </summary>
    protected override int LayoutId => Resource.Layout.fragment_cart;
    /// <summary>
    /// Nullable so that a soft input mode that was never set stays distinguishable from any real
    /// SoftInput value.
    /// </summary>
    SoftInput? _softInputMode = null;
    ImageView _receiveMethodImageView;
    ImageView _weightInfoImageView;

    /// <summary>
    /// Commands are subscribed here rather than in OnViewCreated, so each handler is attached once
    /// per fragment instance and survives view destruction and recreation while the fragment sits
    /// in the back stack.
    /// </summary>
    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        ViewModel.GoToCatalogCommand.SafeSubscribe(GoToCatalog, this);
        ViewModel.GoToFavoritesCommand.SafeSubscribe(GoToFavorites, this);
        ViewModel.GoToOrderCommand.SafeSubscribe(GoToOrder, this);
        // GoToCheckoutAsync returns a task that is started and not awaited, so the subscription
        // callback returns at once and the checkout flow runs on its own.
        ViewModel.GoToCheckoutCommand.SafeSubscribe(p => GoToCheckoutAsync(p).SafeFireAndForget(), this);
        ViewModel.NavigateToProductDetailsCommand.SafeSubscribe(GoToItemCard, this);
        ViewModel.OpenAddressCheckCommand.SafeSubscribe(OpenAddressCheck, this);
        ViewModel.OpenClearCartDialogCommand.SafeSubscribe(_ => OpenClearCartDialog(), this);
        ViewModel.OpenDeleteItemDialogCommand.SafeSubscribe(OpenDeleteItemDialog, this);
        ViewModel.ShowQtyDialogCommand.SafeSubscribe(ShowQtyInputDialog, this);
        ViewModel.NavigateReplacementCommand.SafeSubscribe(NavigateToReplacements, this);
        ViewModel.OnLoyaltyPolicyCommand.SafeSubscribe(OpenLoyaltyPolicy, this);
        ViewModel.OpenDeliveryInfoCommand.SafeSubscribe(OpenDeliveryInfo, this);
        // The two stamps commands open their screens through OpenLoyaltyCashback; the
        // LoyaltyCashbackType passed along tells the two cases apart.
        ViewModel.OpenStampsNoConnectCommand.SafeSubscribe(p =>
            OpenLoyaltyCashback(p, LoyaltyCashbackType.Spent), this);
        ViewModel.OpenStampsProductsCommand.SafeSubscribe(p =>
            OpenLoyaltyCashback(p, LoyaltyCashbackType.Scan), this);
        // The lambda only forwards the command parameter unchanged to HighlightReceiveMethods.
        ViewModel.HighlightReceiveMethodsCommand.SafeSubscribe(p =>
            HighlightReceiveMethods(p), this);
    }

    /// <summary>
    /// Runs on every view creation, so all view fields are looked up again and the recommendation
    /// subscriptions are bound to ViewLifecycleOwner. They should end with this view rather than
    /// accumulate across rebuilds.
    /// </summary>
    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // The main layout and the scroll view are taken first because the items recommendation
        // strip below is attached to _scrollView.
        _mainLayout = view.FindViewById<LinearLayoutWithClickIntercept>(Resource.Id.llWithClickIntercept);
        _scrollView = view.FindViewById<NestedScrollView>(Resource.Id.cart_scrollview);
        var itemsRecommendationsView = view.FindViewById<RecommendationsView>(Resource.Id.cart_recommendations_items);
        var emptyRecommendationsView = view.FindViewById<RecommendationsView>(Resource.Id.cart_empty_recommendations);

        // The bottom navigation belongs to the host activity, not this fragment's layout; the
        // null-conditional leaves it null when the fragment has no activity.
        _bottomNavigation = Activity?.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view);
        _toolbarItemCount = view.FindViewById<TextView>(Resource.Id.toolbar_item_count);
        _toolbarClearButton = view.FindViewById<TextView>(Resource.Id.toolbar_clear);
        _emptyScrollView = view.FindViewById<NestedScrollView>(Resource.Id.cart_empty_scroll);
        _defaultLayout = view.FindViewById<ConstraintLayout>(Resource.Id.cart_default);
        _errorLayout = view.FindViewById<ConstraintLayout>(Resource.Id.cart_error);
        _progressLayout = view.FindViewById<ConstraintLayout>(Resource.Id.cart_content_loading);
        _progressCartTitle = view.RequireView<TextView>(Resource.Id.cart_content_loading_title);

        _emptyToolbarTitle = view.RequireView<TextView>(Resource.Id.cart_empty_toolbar_title);
        _emptyTitle = view.FindViewById<TextView>(Resource.Id.cart_title);
        _goToCatalogButton = view.FindViewById<Button>(Resource.Id.cart_catalog);
        _goToFavoritesButton = view.RequireView<Button>(Resource.Id.cart_favorite);
        _minPriceOrderText = view.FindViewById<TextView>(Resource.Id.cart_min_price);
        _cartRetryTitle = view.RequireView<TextView>(Resource.Id.cart_retry_text);
        _retryLastOrderButton = view.RequireView<View>(Resource.Id.retry_order_button);

        _receiveMethodView = view.FindViewById<ReceiveMethodSelectView>(Resource.Id.cart_receive_method);

        _itemsRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.cart_items);
        _reservedItemsContainerLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.reserved_items_container);
        _reservedItemsRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.cart_items_reserved);
        _warningSnack = view.FindViewById<SnackView>(Resource.Id.cart_bonus_message);
        _overweightSnack = view.FindViewById<SnackView>(Resource.Id.cart_overweight_warning);

        _adultWarningSnackView = view.FindViewById<SnackView>(Resource.Id.cart_adult_warning);

        _showReplacementButton = view.FindViewById<TextView>(Resource.Id.cart_replacement_button);
        _itemsUnavailableHeader = view.FindViewById<ConstraintLayout>(Resource.Id.cart_items_unavailable_header);
        _itemsUnavailableHeaderText = view.FindViewById<TextView>(Resource.Id.cart_items_unavailable_header_text);
        _itemsUnavailableRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.cart_items_unavailable);

        _totalHeader = view.FindViewById<TextView>(Resource.Id.cart_total_header);
        _totalItemsPriceText = view.FindViewById<TextView>(Resource.Id.cart_total_price_text);
        _totalItemsPrice = view.FindViewById<TextView>(Resource.Id.cart_total_price);

        _totalOrderWeightText = view.FindViewById<TextView>(Resource.Id.total_order_weight_text);
        _totalOrderWeight = view.FindViewById<TextView>(Resource.Id.total_order_weight);
        // The weight label and value are forced visible in code, whatever visibility the layout
        // declares for them.
        _totalOrderWeightText.Visibility = ViewStates.Visible;
        _totalOrderWeight.Visibility = ViewStates.Visible;

        _totalCartItemsPriceText = view.FindViewById<TextView>(Resource.Id.cart_total_items_price_text);
        _totalCartItemsPrice = view.FindViewById<TextView>(Resource.Id.cart_total_items_price);
        _totalReservedItemsPriceText = view.FindViewById<TextView>(Resource.Id.cart_total_reserved_items_price_text);
        _totalReservedItemsPrice = view.FindViewById<TextView>(Resource.Id.cart_total_reserved_items_price);

        _expandedPriceTopDividerView = view.FindViewById<View>(Resource.Id.cart_price_expanded_mask_item_top);
        _expandedPriceBottomDividerView = view.FindViewById<View>(Resource.Id.cart_price_expanded_mask_item_bottom);
        _totalDiscountTitle = view.FindViewById<TextView>(Resource.Id.cart_total_discount_title);
        _totalDiscount = view.FindViewById<TextView>(Resource.Id.cart_total_discount);
        _promocodeDiscountTitle = view.RequireView<TextView>(Resource.Id.promocode_discount_title);
        _promocodeDiscount = view.RequireView<TextView>(Resource.Id.promocode_discount);

        _discountItems = view.FindViewById<RecyclerView>(Resource.Id.cart_items_discounts);

        _totalOrderPriceText = view.FindViewById<TextView>(Resource.Id.cart_total_final_price_text);
        _totalItemCountText = view.FindViewById<TextView>(Resource.Id.cart_total_order_items_text);
        _totalOrderPrice = view.FindViewById<TextView>(Resource.Id.cart_total_final_price);

        _deliveryPriceText = view.FindViewById<TextView>(Resource.Id.cart_delivery_price_text);
        _deliveryPrice = view.FindViewById<TextView>(Resource.Id.cart_delivery_price);
        _deliveryInfo = view.FindViewById<ImageView>(Resource.Id.cart_delivery_info);

        _totalPriceText = view.FindViewById<TextView>(Resource.Id.cart_total_order_price_text);
        _totalPrice = view.FindViewById<TextView>(Resource.Id.cart_total_order_price);

        _receiveMethodImageView = view.FindViewById<ImageView>(Resource.Id.choose_region_arrow_img);
        _receiveMethodProgress = view.FindViewById<ProgressBar>(Resource.Id.cart_receive_method_clocks_progress);
        _receiveMethodProgressText = view.FindViewById<TextView>(Resource.Id.cart_receive_method_clocks);
        _receiveMethodProgressDescription = view.FindViewById<TextView>(Resource.Id.cart_receive_method_coundown_description);
        _receiveMethodProgressMask = view.FindViewById(Resource.Id.cart_receive_method_progress_mask);

        _weightInfoImageView = view.FindViewById<ImageView>(Resource.Id.cart_weight_info);

        _goToCheckoutButton = view.FindViewById<AndroidX.AppCompat.Widget.AppCompatButton>(Resource.Id.cart_next_step);
        _deliveryOrderDetails = view.FindViewById<TextView>(Resource.Id.cart_delivery_order_details);

        _buttonContentView = view.RequireView<ViewGroup>(Resource.Id.cart_next_step_container);

        _totalPriceOnButton = view.RequireView<TextView>(Resource.Id.cart_next_step_text);
        _countAndWeight = view.RequireView<TextView>(Resource.Id.cart_count_and_weight);
        _goToCheckoutText = view.RequireView<TextView>(Resource.Id.cart_next_step_arrow);

        _errorTitle = view.FindViewById<TextView>(Resource.Id.cart_error_try_later);
        _errorMessage = view.FindViewById<TextView>(Resource.Id.cart_error_message);
        _retryButton = view.FindViewById<AndroidX.AppCompat.Widget.AppCompatButton>(Resource.Id.cart_error_retry);

        _showQrButton = view.RequireView<Button>(Resource.Id.cart_show_qr);

        _loyaltyInfoView = view.FindViewById(Resource.Id.layoutLoyalty);
        _loyaltyTextView = view.FindViewById<TextView>(Resource.Id.textLoyalty);

        _delayedCashbackSnack = view.FindViewById(Resource.Id.delayed_cashback_snack);
        _delayedCashbackText = view.FindViewById<TextView>(Resource.Id.delayed_cashback_text);

        // The clear-button caption is copied once from the view model here, not bound, so a later
        // change to ClearButtonText is not reflected until the view is recreated.
        _toolbarClearButton.Text = ViewModel.ClearButtonText;

        // The expanded price breakdown, with its dividers and the cart and reserved subtotals,
        // starts hidden. These assignments come before SetupBinding, so any visibility the
        // bindings apply afterwards wins.
        _expandedPriceBottomDividerView.Visibility = ViewStates.Gone;
        _expandedPriceTopDividerView.Visibility = ViewStates.Gone;
        _totalCartItemsPrice.Visibility = ViewStates.Gone;
        _totalCartItemsPriceText.Visibility = ViewStates.Gone;
        _totalReservedItemsPrice.Visibility = ViewStates.Gone;
        _totalReservedItemsPriceText.Visibility = ViewStates.Gone;

        // Called only after every field above has been assigned, so both setup methods see the
        // current view's widgets rather than nulls or references from a destroyed view.
        SetupBinding();
        SetupRecyclerViews();

        // The strip for a filled cart scrolls with the main scroll view, while the empty-cart
        // strip below uses the empty-state scroll view; each is fed its own recommendations view
        // model.
        itemsRecommendationsView.SetupWithScrollView(ViewModel, ViewModel.Recommendations, ViewLifecycleOwner, _scrollView);
        // Gives the small recommendations container a 2 dp left padding when that child exists;
        // the null-conditional skips it when the layout has no such container.
        itemsRecommendationsView.FindViewById(Resource.Id.recomendation_small_container)?.SetPaddingDp(2, 0, 0, 0);
        emptyRecommendationsView.SetupWithScrollView(ViewModel, ViewModel.EmptyRecommendations, ViewLifecycleOwner, _emptyScrollView);
        // Only the empty-cart strip is told to hide itself when it has nothing to show.
        emptyRecommendationsView.HideWhenEmpty(ViewModel.EmptyRecommendations, ViewLifecycleOwner);

        // Both recommendation strips share the same list, product-card and reviews handlers, so a
        // tap behaves the same whether the cart is empty or not.
        ViewModel.Recommendations.ShowAllCommand.SafeSubscribe(GoToStaticList, ViewLifecycleOwner);
        ViewModel.Recommendations.NavigateToProductCommand.SafeSubscribe(GoToItemCard, ViewLifecycleOwner);
        ViewModel.Recommendations.ShowQtyDialogCommand.SafeSubscribe(ShowQtyRecommendationsInputDialog, ViewLifecycleOwner);
        ViewModel.Recommendations.OpenReviewsCommand.SafeSubscribe(p => NavigateTo<ProductReviewsFragment, ProductReviewsViewModel.Parameter>(p), ViewLifecycleOwner);

        ViewModel.EmptyRecommendations.ShowAllCommand.SafeSubscribe(GoToStaticList, ViewLifecycleOwner);
        ViewModel.EmptyRecommendations.NavigateToProductCommand.SafeSubscribe(GoToItemCard, ViewLifecycleOwner);
        ViewModel.EmptyRecommendations.OpenReviewsCommand.SafeSubscribe(p => NavigateTo<ProductReviewsFragment, ProductReviewsViewModel.Parameter>(p), ViewLifecycleOwner);
    }

    /// <summary>
    /// Clears the view references after the base teardown, so the fragment instance, which may live
    /// on in the back stack, stops holding on to the destroyed view tree. The next OnViewCreated
    /// fills them in again.
    /// </summary>
    public override void OnDestroyView()
    {
        base.OnDestroyView();

        _scrollView = null;

        _toolbarItemCount = null;
        _toolbarClearButton = null;
        _emptyScrollView = null;
        _defaultLayout = null;
        _errorLayout = null;
        _progressLayout = null;

        _receiveMethodView = null;

        _emptyToolbarTitle = null;
        _emptyTitle = null;
        _goToCatalogButton = null;
        _goToFavoritesButton = null;
        _cartRetryTitle = null;
        _retryLastOrderButton = null;

        _itemsRecyclerView = null;
        _itemsAdapter = null;
        _reservedItemsAdapter = null;
        _reservedItemsRecyclerView = null;
        _reservedItemsContainerLinearLayout = null;

        _itemsUnavailableHeader = null;
        _itemsUnavailableHeaderText = null;
        _showReplacementButton = null;
        _itemsUnavailableRecyclerView = null;
        _itemsUnavailableAdapter = null;

        _discountItems = null;
        _discountsAdapter = null;

        _totalHeader = null;
        _totalItemsPriceText = null;
        _totalItemsPrice = null;

        _loyaltyTextView = null;

        _delayedCashbackSnack = null;
        _delayedCashbackText = null;

        _totalCartItemsPrice = null;
        _totalCartItemsPriceText = null;
        _totalReservedItemsPrice = null;
        _totalReservedItemsPriceText = null;
        _expandedPriceTopDividerView = null;
        _expandedPriceBottomDividerView = null;

        _deliveryPriceText = null;
        _deliveryPrice = null;
        _deliveryInfo = null;

        _totalPriceText = null;
        _totalPrice = null;

        _totalOrderWeightText = null;
        _totalOrderWeight = null;

        _receiveMethodProgress = null;
        _receiveMethodProgressMask = null;
        _receiveMethodProgressText = null;
        _receiveMethodProgressDescription = null;
        _goToCheckoutButton = null;
        _deliveryOrderDetails = null;
        _totalPriceOnButton = null;
        _countAndWeight = null;
        _goToCheckoutText = null;
        _buttonContentView = null;

        _warningSnack = null;
        _adultWarningSnackView = null;

        _errorTitle = null;
        _errorMessage = null;
        _retryButton = null;

        _showQrButton = null;

        _progressCartTitle = null;
    }

    /// <summary>
    /// Opens the full recommendation list on top of the cart within the parent fragment manager,
    /// passing the parameter as the new fragment's arguments bundle.
    /// </summary>
    private void GoToStaticList(StaticProductListViewModel.Parameter arg)
    {
        // The cart is hidden rather than replaced, so its fragment and view stay alive.
        // AddToBackStack with no name lets Back pop the transaction, which removes the list and
        // shows the cart again in its prior state.
        ParentFragmentManager.BeginTransaction()
                        .Hide(this).Add<StaticProductListFragment>(this, arg.ToNavBundle())
                        .AddToBackStack(null).Commit();
    }
}
