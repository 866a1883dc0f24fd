/*
 * Shows the details screen for one order. The constructor builds the view model from the
 * navigation parameter. OnViewCreated then finds the fixed controls, sets their static labels,
 * subscribes to view model commands and creates one EBind binding for the values that change. Each
 * OnLoadOrderCommand emission refills the order fields, header and delivery block from the view
 * model and scrolls to the top, while the products list is wired once to ViewModel.Products
 * through an observable adapter. Command handlers open other screens: product details, the map
 * preview, payment and the orders list are added with this fragment hidden and a back stack entry,
 * and popups go to the current activity's SupportFragmentManager. Every subscription and binding
 * is tied to ViewLifecycleOwner, so all of them are created again each time the view is recreated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Core.Content.Resources;
using AndroidX.Core.Text;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Common;
using Lanmerio.Android.Common.ImagePreview;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Controls.ZoomableImageSlider;
using Lanmerio.Android.Drive;
using Lanmerio.Android.Ecom.Cart;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.ImagePreview;
using Lanmerio.Common.Drive;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Orders;
using Lanmerio.Common.Profile.Orders.Models;
using Microsoft.Maui.ApplicationModel;
using VisibilitySwitch;
using AsyncAwaitBestPractices;

namespace Lanmerio.Android.Profile.Orders;

/// <summary>
/// The base class gets a factory that reads OrderDetailsViewModel.Parameter from this fragment's
/// navigation arguments and passes it to newViewModel, so the fragment has to be opened with that
/// parameter in its bundle.
/// </summary>
internal class OrderDetailsFragment(
    FragmentFactory fragmentFactory,
    Func<OrderDetailsViewModel.Parameter, OrderDetailsViewModel> newViewModel
) : BaseToolbarFragment<OrderDetailsViewModel>(thisFragment =>
        newViewModel(thisFragment.RequireNavParam<OrderDetailsViewModel.Parameter>()))
{
    protected override int LayoutId => Resource.Layout.OrderDetailsLayout;
    /// <summary>
    /// Helper for the pickup point images. Its views are found in OnViewCreated, and it is set up
    /// again with the current images each time NeedShowSelfPickupPoint changes.
    /// </summary>
    private OneTwoImages _oneTwoImages = new OneTwoImages();
    /// <summary>
    /// Kept as fields because the binding and SetUIFields use these views after OnViewCreated has
    /// returned.
    /// </summary>
    private View? _selfPickupPointView;
    private View? _readyToReceiveLayout;
    /// <summary>
    /// Holds the map image click binding from the most recent load that had a shop image, so that
    /// the next such load can dispose it.
    /// </summary>
    private EBind.EBinding? _mapBinding;

    protected override bool HasNavigationButton() => true;

    public override void OnViewCreated(global::Android.Views.View view, global::Android.OS.Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        _selfPickupPointView = view.FindViewById<View>(Resource.Id.selfPickupPointView);
        var progressLayout = view.FindViewById(Resource.Id.progressLayout);
        var dataLayout = view.FindViewById(Resource.Id.dataLayout);
        var errorLayout = view.FindViewById(Resource.Id.errorLayout);
        // Set once when the view is created, not bound, so a later change to SelfPickupPointTitle
        // is not shown.
        view.FindViewById<TextView>(Resource.Id.pickupPointTitleTextView).Text = ViewModel.SelfPickupPointTitle;
        var readyToReceiveButton = view.FindViewById<Button>(Resource.Id.readyToReceiveButton)!;
        _readyToReceiveLayout = view.FindViewById(Resource.Id.readyToReceiveLayout);
        var errorMessageTextView = errorLayout.FindViewById<TextView>(Resource.Id.errorMessageTextView)!;
        var errorHintTextView = errorLayout.FindViewById<TextView>(Resource.Id.errorHintTextView)!;
        var errorButton = errorLayout.FindViewById<Button>(Resource.Id.tryAgainBtn);
        var errorOrderButton = errorLayout.RequireView<Button>(Resource.Id.errorOrderBtn);

        errorButton.Text = ViewModel.ErrorButtonText;

        var repeatButton = view.FindViewById<Button>(Resource.Id.repeatButton)!;
        repeatButton.Text = ViewModel.RepeatButtonText;

        var cancelButton = view.FindViewById<Button>(Resource.Id.cancelButton)!;
        cancelButton.Text = ViewModel.CancelButtonText;

        var payButton = view.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.payButton)!;
        payButton.Text = ViewModel.PayButtonText;

        _oneTwoImages.FindAllViewsById(view);

        var pointsPaymentLayout = view.FindViewById<ViewGroup>(Resource.Id.pointsPaymentLayout)!;
        var pointsPaymentTitle = view.FindViewById<TextView>(Resource.Id.pointsPaymentTitle)!;
        var pointsPaymentValue = view.FindViewById<TextView>(Resource.Id.pointsPaymentValue)!;

        pointsPaymentTitle.Text = ViewModel.PointsPaymentTitle;

        // On each NeedShowSelfPickupPoint change this passes the current PickupPointImages and
        // OnImageClick, so tapping an image opens the slider at that image.
        ViewModel
            .OnPropertyChanges(_ => _.NeedShowSelfPickupPoint)
            .SafeSubscribe(_ =>
            {
                _oneTwoImages.Setup(ViewModel.PickupPointImages, ViewLifecycleOwner, OnImageClick);
            }, ViewLifecycleOwner);

        // Runs before the binding is created, so the OnLoadOrderCommand handler that fills the
        // fields already exists when the binding first applies the view model state.
        ConfigureReactive(view);
        ConfigureProductsRecycler(view);

        // Starts in ProgressState. Each VisualState maps to exactly one layout, and the binding
        // below calls SwitchState with ViewModel.State whenever that state changes.
        var visibilitySwitch = new VisibilitySwitch<OrderDetailsViewModel.VisualState>(OrderDetailsViewModel.VisualState.ProgressState);
        visibilitySwitch.Add(OrderDetailsViewModel.VisualState.ProgressState, [progressLayout]);
        visibilitySwitch.Add(OrderDetailsViewModel.VisualState.DataState, [dataLayout]);
        visibilitySwitch.Add(OrderDetailsViewModel.VisualState.ErrorState, [errorLayout]);

        // Lambdas of the form view property == expression bind one way from the view model.
        // Three-part entries attach a handler to a control's Click event. The pay and repeat
        // buttons use the same PaymentAvailable flag with opposite values: when it is true, pay is
        // shown and repeat is hidden, and the reverse when it is false. Async commands are started
        // with SafeFireAndForget, so a click handler returns without awaiting them.
        var binding = new EBind.EBinding
        {
            () => pointsPaymentLayout.Visibility ==
                Converter.BoolToVisible(ViewModel.PointsPaymentVisible),
            () => pointsPaymentValue.Text == ViewModel.PointsPaymentValue,
            () => cancelButton.Visibility ==
                Converter.BoolToVisible(ViewModel.IsCancelButtonVisible),
            () => readyToReceiveButton.Text == ViewModel.ReadyToReceiveButtonText,
            () => payButton.Visibility ==
                Converter.BoolToVisible(ViewModel.PaymentAvailable),
            () => repeatButton.Visibility ==
                Converter.BoolToVisible(!ViewModel.PaymentAvailable),
            { readyToReceiveButton, nameof(readyToReceiveButton.Click), ViewModel.TapOnReadyButton },
            () => errorMessageTextView.Text == ViewModel.ErrorMessage,
            () => errorHintTextView.Text == ViewModel.ErrorHint,
            { errorButton, nameof(errorButton.Click), () => ViewModel.LoadOrder().SafeFireAndForget() },
            { errorOrderButton, nameof(errorOrderButton.Click),
                () => Show<LoyaltyCardPdf417PortraitFragment>() },
            { repeatButton, nameof(repeatButton.Click), () => ViewModel.RepeatOrder().SafeFireAndForget() },
            { cancelButton, nameof(cancelButton.Click), () => ViewModel.CancelOrder().SafeFireAndForget() },
            { payButton, nameof(payButton.Click), () => ViewModel.PayCommand.Trigger() },
            () => visibilitySwitch.SwitchState(ViewModel.State),
            () => _selfPickupPointView.Visibility ==
                Converter.BoolToVisible(ViewModel.NeedShowSelfPickupPoint),
        };
        // Disposes the binding together with ViewLifecycleOwner, so it does not outlive the
        // controls it captured.
        binding.AutoDispose(ViewLifecycleOwner);
    }

    /// <summary>
    /// Creates a zoomable slider with one ImageItemViewModel per pickup point image and shows it
    /// through ChildFragmentManager, opening at the tapped position. For example, index 1 out of
    /// three images opens on the second image.
    /// </summary>
    private void OnImageClick(int index)
    {
        var imageSlider = fragmentFactory.Instantiate<ZoomableImageSliderFragment>();
        imageSlider.ImageItemViewModels.AddRange(ViewModel.PickupPointImages.Select(x => new ImageItemViewModel(x)));
        imageSlider.CurrentIndex = index;
        imageSlider.Show(ChildFragmentManager, null);
    }

    /// <summary>
    /// Subscribes this view's handlers to the view model's commands. OnLoadOrderCommand refills the
    /// static fields, header and delivery block on every load, then scrolls to the top so a
    /// reloaded order is shown from its start.
    /// </summary>
    private void ConfigureReactive(View view)
    {
        ViewModel.OnLoadOrderCommand.SafeSubscribe(_ =>
        {
            SetUIFields(view);
            ConfigureHeader(view);
            SetUIDelivery(view);
            ConfigureScroll(view);
        }, ViewLifecycleOwner);

        ViewModel.NavigateToProductCommand.SafeSubscribe(NavigateToProduct, ViewLifecycleOwner);
        // Switches the bottom navigation to the basket tab instead of adding a screen on top.
        ViewModel.OnOpenCart.SafeSubscribe(_ => NavigateToTab(Resource.Id.basket_tabbar_item), ViewLifecycleOwner);
        // Unlike the other commands, this one goes through PerformDebouncingTask with the async
        // OpenIsArrivedDialog. The resulting subscription is disposed with the view lifecycle.
        ViewModel.OpenIsArrivedDialogCommand.PerformDebouncingTask(OpenIsArrivedDialog).Subscribe().AutoDisposeOnDestroy(ViewLifecycleOwner);
        ViewModel.OpenGetOrderDialog.SafeSubscribe(OpenIssuingZonePopup, ViewLifecycleOwner);
        ViewModel.OpenPaymentCommand.SafeSubscribe(OpenPayment, ViewLifecycleOwner);
    }

    private void ConfigureHeader(View view)
    {
        // HeaderViewModel has to be set by the time an order loads. If it is null, a
        // NullReferenceException naming the property is thrown instead of the header being left
        // unbound.
        var headerLayout = view.RequireView<OrdersItemHeaderLayout>(Resource.Id.orderHeaderLayout);
        var headerViewModel = ViewModel.HeaderViewModel ?? throw new NullReferenceException(nameof(ViewModel.HeaderViewModel));
        headerLayout.Bind(headerViewModel, true);
    }

    private void ConfigureScroll(View view)
    {
        var scrollView = view.FindViewById<AndroidX.Core.Widget.NestedScrollView>(Resource.Id.scrollView);
        scrollView.FullScroll((int)FocusSearchDirection.Up); // Moves the scrollbar up
    }

    /// <summary>
    /// Copies the loaded order's texts into views found by id. The values are assigned here rather
    /// than bound, so later view model changes appear only after the next OnLoadOrderCommand.
    /// </summary>
    private void SetUIFields(View view)
    {
        var paymentTextViewHeader = view.FindViewById<TextView>(Resource.Id.paymentTextViewHeader);
        var paymentTextView = view.FindViewById<TextView>(Resource.Id.paymentTextView);
        var generalTextView = view.FindViewById<TextView>(Resource.Id.generalTextView);
        var lanmerioDriveBlockHeader = view.FindViewById<TextView>(Resource.Id.lanmerioDriveBlockHeader);
        var lanmerioDriveMapBlockHeader = view.FindViewById<TextView>(Resource.Id.lanmerioDriveMapBlockHeader);
        var lanmerioDriveRecipientBlockHeader = view.FindViewById<TextView>(Resource.Id.lanmerioDriveRecipientBlockHeader);
        var userName = view.FindViewById<TextView>(Resource.Id.lanmerioDriveUserNameTextView);
        var lanmerioDriveRecipientBlockLayout = view.FindViewById<LinearLayout>(Resource.Id.lanmerioDriveRecipientBlock);
        var mapBlockImageView = view.FindViewById<ImageView>(Resource.Id.lanmerioDriveMapImageView);
        var weightHeaderTextView = view.FindViewById<TextView>(Resource.Id.weightHeaderTextView);
        var weightTextView = view.FindViewById<TextView>(Resource.Id.weightTextView);
        var qtyPriceSumTextHeader = view.FindViewById<TextView>(Resource.Id.qtyPriceSumTextHeader);
        var qtyPriceSumText = view.FindViewById<TextView>(Resource.Id.qtyPriceSumText);
        var deliveryPriceTextHeader = view.FindViewById<TextView>(Resource.Id.deliveryPriceTextHeader);
        var deliveryPriceText = view.FindViewById<TextView>(Resource.Id.deliveryPriceText);
        var generalPriceTextHeader = view.FindViewById<TextView>(Resource.Id.generalPriceTextHeader);
        var generalPriceText = view.FindViewById<TextView>(Resource.Id.generalPriceText);
        var orderQtyTextHeader = view.FindViewById<TextView>(Resource.Id.orderQtyTextHeader);
        var orderQtyText = view.FindViewById<TextView>(Resource.Id.orderQtyText);
        var pickupPointImageView = view.FindViewById<ImageView>(Resource.Id.pickupPointImageView);

        lanmerioDriveBlockHeader.Text = ViewModel.LanmerioDriveBlockTitle;
        lanmerioDriveRecipientBlockHeader.Text = ViewModel.LanmerioDriveRecipientBlockTitle;
        lanmerioDriveMapBlockHeader.Text = ViewModel.LanmerioDriveMapBlockTitle;
        userName.Text = ViewModel.UserName;
        // The recipient block is shown only for Drive orders.
        lanmerioDriveRecipientBlockLayout.Visibility = Converter.BoolToVisible(ViewModel.IsLanmerioDriveOrder);

        paymentTextViewHeader.Text = ViewModel.PaymentTypeLabel;
        paymentTextView.Text = ViewModel.PaymentTypeText;
        generalTextView.Text = ViewModel.GeneralLabel;
        weightHeaderTextView.Text = ViewModel.WeightLabel;
        weightTextView.Text = ViewModel.WeightText;
        qtyPriceSumTextHeader.Text = ViewModel.QtyPriceSumLabel;
        qtyPriceSumText.Text = ViewModel.QtyPriceSumText;
        deliveryPriceTextHeader.Text = ViewModel.DeliveryPriceTitle;
        deliveryPriceText.Text = ViewModel.DeliveryPriceText;
        generalPriceTextHeader.Text = ViewModel.GeneralPriceLabel;
        generalPriceText.Text = ViewModel.GeneralPriceText;
        orderQtyTextHeader.Text = ViewModel.OrderQtyLabel;
        orderQtyText.Text = ViewModel.OrderQtyText;
        // _readyToReceiveLayout is assigned in OnViewCreated, which also makes the subscription
        // that calls this method, so the field is set before any load reaches here.
        _readyToReceiveLayout.Visibility = Converter.BoolToVisible(ViewModel.IsReadyToReceive);
        // When a shop image exists, both the pickup point image and the map image load it and the
        // map becomes tappable. When it does not, both images are hidden.
        if (!string.IsNullOrEmpty(ViewModel.ShopImage))
        {
            pickupPointImageView.FromUrl(ViewModel.ShopImage);
            mapBlockImageView.FromUrl(ViewModel.ShopImage);

            // The click binding is created on every load that has an image, replacing the one from
            // the previous load, and the last one lives until the view is destroyed.
            _mapBinding?.Dispose();
            var mapBinding = new EBind.EBinding();
            _mapBinding = mapBinding;
            // The lambda reads ViewModel.ShopImage at click time, not at binding time, so it opens
            // whatever image the view model holds when tapped.
            mapBinding.Add(mapBlockImageView, nameof(mapBlockImageView.Click), () => NavigateToMap(ViewModel.LanmerioDriveMapBlockTitle, ViewModel.ShopImage));
            mapBinding.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }
        else
        {
            pickupPointImageView.Visibility = ViewStates.Gone;
            mapBlockImageView.Visibility = ViewStates.Gone;
        }

        var descriptionTextView = view.FindViewById<TextView>(Resource.Id.descriptionTextView);
        // A null or empty description hides the text view instead of leaving a blank line.
        if (!string.IsNullOrEmpty(ViewModel.Description))
        {
            descriptionTextView.Text = ViewModel.Description;
        }
        else
        {
            descriptionTextView.Visibility = ViewStates.Gone;
        }
    }

    /// <summary>
    /// Fills the delivery date, then shows one of two blocks. Pickup orders reveal the shop name
    /// and address, and other orders reveal a single address line. Only the chosen block is set to
    /// Visible; the other keeps whatever visibility it already has.
    /// </summary>
    private void SetUIDelivery(View view)
    {
        var deliveryTextViewHeader = view.FindViewById<TextView>(Resource.Id.deliveryTextViewHeader);
        var deliveryTextView = view.FindViewById<TextView>(Resource.Id.deliveryTextView);
        deliveryTextViewHeader.Text = ViewModel.DeliveryDateLabel;
        deliveryTextView.Text = ViewModel.DeliveryDateText;

        if (ViewModel.IsPickupOrder)
        {
            var pickupBlockLayout = view.FindViewById<LinearLayout>(Resource.Id.pickupBlockLayout);
            var deliveryMethodTextViewHeader = view.FindViewById<TextView>(Resource.Id.deliveryMethodTextViewHeader);
            var shopAddressText = view.FindViewById<TextView>(Resource.Id.shopAddressText);
            var shopNameText = view.FindViewById<TextView>(Resource.Id.shopNameText);
            pickupBlockLayout.Visibility = ViewStates.Visible;
            deliveryMethodTextViewHeader.Text = ViewModel.DeliveryMethodLabel;
            shopAddressText.Text = ViewModel.ShopAddressText;
            shopNameText.Text = ViewModel.ShopNameText;
        }
        else
        {
            var deliveryBlockLayout = view.FindViewById<LinearLayout>(Resource.Id.deliveryBlockLayout);
            var deliveryMethodHeader = view.FindViewById<TextView>(Resource.Id.deliveryMethodHeader);
            var deliveryMethodValue = view.FindViewById<TextView>(Resource.Id.deliveryMethodValue);
            deliveryBlockLayout.Visibility = ViewStates.Visible;
            deliveryMethodHeader.Text = ViewModel.DeliveryMethodLabel;
            // For Drive orders the car pickup address takes the place of the delivery address.
            deliveryMethodValue.Text = ViewModel.IsLanmerioDriveOrder
                ? ViewModel.CarPickupAddress
                : ViewModel.DeliveryAddressText;
        }
    }

    /// <summary>
    /// Wires ViewModel.Products to the list once. Each row uses OrderPositionLayout, OnBindProduct
    /// fills it, and a tap passes the row's item to ViewModel.OnClick through OnProductClick.
    /// </summary>
    private void ConfigureProductsRecycler(View view)
    {
        var productsRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerViewElements);
        var adapter = new ObservableRecyclerAdapter<OrderDetailProductItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.OrderPositionLayout,
                DataSource = ViewModel.Products,
                BindViewHolderDelegate = OnBindProduct,
                ClickCallback = OnProductClick
            };
        productsRecyclerView.SetAdapter(adapter);
        productsRecyclerView.AddItemDecoration(GetDividerItemDecoration(view, productsRecyclerView));

    }

    private void OnProductClick(CachingViewHolder vh, OrderDetailProductItemViewModel vm, int position)
    {
        ViewModel.OnClick(vm);
    }

    /// <summary>
    /// Picks a divider for each position: rows whose product IsReplaced get the inflated
    /// ReplacedProductDividerLayout view, and all other rows get the theme's divider drawable. The
    /// view is inflated once, without attaching it to the list, and reused for every replaced row.
    /// Activity has to be non-null when this runs.
    /// </summary>
    private FlexibleDividerItemDecoration GetDividerItemDecoration(View view, RecyclerView productsRecyclerView)
    {
        global::Android.Graphics.Drawables.Drawable? defaultDividerDrawable = ResourcesCompat
            .GetDrawable(Activity!.Resources, Resource.Drawable.divider,
                Activity!.Theme);
        View? replacedProductDividerView = LayoutInflater.From(view.Context)?
            .Inflate(Resource.Layout.ReplacedProductDividerLayout, productsRecyclerView, false);
        return new FlexibleDividerItemDecoration(position =>
        {
            // Indexes ViewModel.Products directly, so position has to be within the list's current
            // range.
            if (ViewModel.Products[position].IsReplaced)
            {
                return replacedProductDividerView;
            }

            return defaultDividerDrawable;
        }, true);
    }

    /// <summary>
    /// Fills one recycled row. A new modifications adapter is created on each bind for this item's
    /// SelectedModifications. Styling left by the previous item is reset first, then the canceled
    /// and replaced styles are applied on top. For example, a canceled item gets alpha 0.7 and a
    /// forbidden icon in place of its quantity, and the next item bound to the same holder starts
    /// again from alpha 1 with no quantity background.
    /// </summary>
    private void OnBindProduct(CachingViewHolder viewHolder, OrderDetailProductItemViewModel item, int position, System.Reactive.Disposables.CompositeDisposable disposable)
    {
        var image = viewHolder.FindCachedView<ImageView>(Resource.Id.itemPosition_image)!;
        var name = viewHolder.FindCachedView<TextView>(Resource.Id.itemPosition_name)!;
        var price = viewHolder.FindCachedView<TextView>(Resource.Id.itemPosition_price)!;
        var priceForOne = viewHolder.FindCachedView<TextView>(Resource.Id.itemPosition_priceForOne)!;
        var qty = viewHolder.FindCachedView<TextView>(Resource.Id.itemPosition_qty)!;
        var modificationsRecyclerView = viewHolder.FindCachedView<RecyclerView>(Resource.Id.modificationsRecyclerView)!;
        var modificationsAdapter = new ObservableRecyclerAdapter<ListItemModificationValueViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.CartProductItemModificationLayout,
            DataSource = item.SelectedModifications,
            BindViewHolderDelegate = OnBindModification
        };

        // Has to run before the styling below, because holders are reused and the alpha and
        // quantity background of a canceled or replaced item would otherwise carry over to the
        // next one.
        PrepareForReuse(viewHolder.ItemView, qty);

        modificationsRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical,
            false));
        modificationsRecyclerView.SetAdapter(modificationsAdapter);

        if (!string.IsNullOrEmpty(item.ImagePath))
        {
            image.FromUrl(item.ImagePath);
        }

        name.Text = item.NameText;
        price.Text = item.PriceText;
        priceForOne.Text = item.PricePerItemText;
        // QtyText is parsed as HTML in legacy mode rather than being set as plain text.
        qty.TextFormatted = HtmlCompat.FromHtml(item.QtyText, HtmlCompat.FromHtmlModeLegacy);

        // SetViewCanceled already makes the row translucent. An item that is both canceled and
        // replaced gets alpha 0.7 twice, which gives the same result.
        if (item.IsCanceled)
        {
            SetViewCanceled(viewHolder.ItemView, qty);
        }

        if (item.IsReplaced)
        {
            SetViewTranslucent(viewHolder.ItemView);
        }
    }

    /// <summary>
    /// Dims the whole row and replaces the quantity text with the forbidden drawable set as its
    /// background. PrepareForReuse undoes both on the next bind.
    /// </summary>
    private static void SetViewCanceled(View view, TextView viewForForbiddenIcon)
    {
        void ReplaceTextWithForbiddenIcon(TextView textView)
        {
            textView.Text = string.Empty;
            // If the text view has no context, the background is set to null and only the text is
            // cleared.
            textView.Background = textView.Context?.GetDrawable(Resource.Drawable.ic_forbidden_24_px);
        }

        SetViewTranslucent(view);
        ReplaceTextWithForbiddenIcon(viewForForbiddenIcon);
    }

    /// <summary>
    /// Restores full opacity on the row and all its descendants and clears the quantity background,
    /// which are the two things the canceled and replaced styles change. The quantity text itself
    /// is reassigned later in the bind.
    /// </summary>
    private static void PrepareForReuse(
        View view,
        TextView qtyTextView)
    {
        SetAlphaForViewAndSubviews(view, 1);
        qtyTextView.Background = null;
    }

    private static void SetViewTranslucent(View view)
    {
        SetAlphaForViewAndSubviews(view, 0.7f);
    }

    /// <summary>
    /// Sets the alpha on the view and then, recursively, on every descendant. The recursion stops
    /// at views that are not ViewGroups and at groups with no children. For example, a row layout
    /// that holds an image and two text views gets four assignments.
    /// </summary>
    private static void SetAlphaForViewAndSubviews(View view, float alpha)
    {
        view.Alpha = alpha;

        if (view is ViewGroup { ChildCount: > 0 } viewGroup)
        {
            for (int i = 0; i < viewGroup.ChildCount; i++)
            {
                SetAlphaForViewAndSubviews(viewGroup.GetChildAt(i)!, alpha);
            }
        }
    }

    /// <summary>
    /// Shows the name and value of one selected modification, using the same cell layout as the
    /// cart's modification list.
    /// </summary>
    private void OnBindModification(CachingViewHolder vh, ListItemModificationValueViewModel vm, int pos, System.Reactive.Disposables.CompositeDisposable disposable)
    {
        var name = vh.FindCachedView<TextView>(Resource.Id.itemModification_name)!;
        var value = vh.FindCachedView<TextView>(Resource.Id.itemModification_value)!;

        name.Text = vm.Name;
        value.Text = vm.Value;
    }

    /// <summary>
    /// In one transaction, hides this fragment, adds an image preview with the given title and URL,
    /// and records a back stack entry. Popping that entry removes the preview and shows this
    /// fragment again.
    /// </summary>
    private void NavigateToMap(string title, string? url)
    {
        ParentFragmentManager
            .BeginTransaction()
            .Hide(this)
            .Add<ImagePreviewFragment>(this, new ImagePreviewViewModel.Parameter(title, url).ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }

    /// <summary>
    /// Uses the same hide-and-add pattern, with the product parameter passed as the new fragment's
    /// navigation bundle.
    /// </summary>
    private void NavigateToProduct(ProductDetailsViewModel.Parameter parameter)
    {
        ParentFragmentManager
            .BeginTransaction()
            .Hide(this)
            .Add<ProductDetailsFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }

    /// <summary>
    /// Selects a tab by its menu item id on the activity's bottom navigation. If the activity has
    /// no tabbar_view, nothing happens.
    /// </summary>
    private void NavigateToTab(int resourceId)
    {
        var bottomNavigationView = Activity.FindViewById<Google.Android.Material.BottomNavigation.BottomNavigationView>(Resource.Id.tabbar_view);
        if (bottomNavigationView == null)
        {
            return;
        }
        bottomNavigationView.SelectedItemId = resourceId;
    }

    /// <summary>
    /// Shows the popup on the current activity's SupportFragmentManager rather than this
    /// fragment's. If the current activity is not an AppCompatActivity, no popup is shown.
    /// </summary>
    private void OpenIssuingZonePopup(IssuingAreaViewModel.Parameter parameter)
    {
        if (Platform.CurrentActivity is not AppCompatActivity currentActivity)
        {
            return;
        }
        var popup = fragmentFactory.Instantiate<IssuingAreaPopupFragment>();
        popup.Arguments = parameter.ToNavBundle();
        popup.Show(currentActivity.SupportFragmentManager, null);
        // A BackStackEntryCount of exactly 1 adds OrdersFragment on top. Any other count, 0 or 2
        // and more, pops one entry from the parent manager instead.
        popup.NavigateToOrders = () =>
        {
            if (ParentFragmentManager?.BackStackEntryCount == 1)
            {
                OpenOrders(System.Reactive.Unit.Default);
            }
            else
            {
                ParentFragmentManager?.PopBackStack();
            }
        };
    }

    /// <summary>
    /// Takes a Unit only so it has the same shape as a command handler; the value is not used. It
    /// uses the same hide-and-add pattern as the other navigation methods.
    /// </summary>
    private void OpenOrders(System.Reactive.Unit obj)
    {
        ParentFragmentManager
            .BeginTransaction()
            .Hide(this)
            .Add<OrdersFragment>(this)
            .AddToBackStack(null)
            .Commit();
    }

    /// <summary>
    /// Waits for the answer to the arrival question. Only a Yes, with an AppCompatActivity current,
    /// shows the popup that follows. The order is reloaded after every answer, including when no
    /// question could be shown.
    /// </summary>
    private async Task OpenIsArrivedDialog(AskIsPersonArrivedViewModel.Parameter parameter)
    {
        if (await ShowAutoDialog(parameter) == AgreeState.Yes && Platform.CurrentActivity is AppCompatActivity popupsActivity)
        {
            var alreadyBringingPopupFragmentFragment = fragmentFactory.Instantiate<AlreadyBringingPopupFragment>();
            alreadyBringingPopupFragmentFragment.Show(popupsActivity.SupportFragmentManager, null);
        }

        ViewModel.ReloadOrder();
    }
    /// <summary>
    /// Returns No without showing anything when the current activity is not an AppCompatActivity,
    /// so the caller treats it as a declined answer. Otherwise the task completes with the popup's
    /// Execute result.
    /// </summary>
    private Task<AgreeState> ShowAutoDialog(AskIsPersonArrivedViewModel.Parameter parameter)
    {
        if (Platform.CurrentActivity is not AppCompatActivity popupsActivity)
        {
            return Task.FromResult(AgreeState.No);
        }

        var popup = fragmentFactory.Instantiate<AskIsPersonArrivedFragment>();
        popup.Arguments = parameter.ToNavBundle();
        popup.Show(popupsActivity.SupportFragmentManager, null);
        return popup.Execute();
    }

    /// <summary>
    /// AddToBackStack comes before Hide and Add here. The transaction still records all of its
    /// steps until Commit, so Back undoes both the same way as in the other navigation methods.
    /// </summary>
    private void OpenPayment(CheckoutWebViewModel.Parameter parameter)
    {
        ParentFragmentManager
            .BeginTransaction()
            .AddToBackStack(null)
            .Hide(this)
            .Add<CheckoutWebViewFragment>(this, parameter.ToNavBundle())
            .Commit();
    }
}
