/*
 * Fills rows for cart items that can no longer be bought, turns the view model's navigation
 * requests into fragment transactions or dialogs, shows yes/no alert dialogs, drives the
 * receive-method progress bar, and binds the cart screen's views to the view model. Each
 * navigation method takes a parameter object and packs it into the fragment's arguments with
 * ToNavBundle. The target either goes on top of this fragment (hide plus add), takes its place
 * (replace), or opens as a dialog fragment. Bindings made in OnBindItemUnavailable end with the
 * row's CompositeDisposable, and those made in SetupBinding end with the view lifecycle.
 * SetReceiveMethodProgress sets the bar's value first, then picks the drawable and icon from the
 * view model's progress status.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Common.HighlightScreen;
using Lanmerio.Android.Ecom.AddressStoreSelection;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.InfoPages;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Android.Profile.Favorites;
using Lanmerio.Android.Profile.Orders;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.Profile.Orders;
using Lanmerio.Common.Profile;
using Lanmerio.Common.Common;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using Lanmerio.Android.Controls;
using Google.Android.Material.TextField;
using AndroidX.Core.Widget;
using AndroidX.Core.Content;
using AsyncAwaitBestPractices;
using EBind;
using static Lanmerio.Common.Ecom.Cart.ViewModels.CartScreenViewModel;

namespace Lanmerio.Android.Ecom.Cart;

internal sealed partial class CartFragment : BaseFragment<CartScreenViewModel>
{
    /// <summary>
    /// Binds one unavailable-item row. Cached views are looked up by id, then visibilities and
    /// texts are set once from the item, and finally the favourite state and the click handlers are
    /// bound. Those bindings are added to the disposable passed in, so they last exactly as long as
    /// it does.
    /// </summary>
    private void OnBindItemUnavailable(CachingViewHolder viewHolder,
        CartItemUnavailableViewModel item, int position, CompositeDisposable disposable)
    {
        var mainContainer = viewHolder.FindCachedView<ConstraintLayout>(Resource.Id.unavailableProductContainer);
        var mainImage = viewHolder.FindCachedView<FrameLayout>(Resource.Id.imageFrameLayout);
        var favoriteButton = viewHolder.FindCachedView<ImageView>(Resource.Id.favouriteImageView);
        var productImage = viewHolder.FindCachedView<ImageView>(Resource.Id.productImage);
        var productText = viewHolder.FindCachedView<TextView>(Resource.Id.productText);
        var promoView = viewHolder.FindCachedView<View>(Resource.Id.promoView);
        var promoDiscountTextView = viewHolder.FindCachedView<TextView>(Resource.Id.promoDiscountTextView);
        var badgesLayout = viewHolder.RequireCachedView<LinearLayout>(Resource.Id.badgesLayout);
        var cashbackView = viewHolder.FindCachedView<View>(Resource.Id.cashbackView);
        var cashbackTextView = viewHolder.FindCachedView<TextView>(Resource.Id.cashbackTextView);
        var cashBackDelayedView = viewHolder.FindCachedView<View>(Resource.Id.cashBackDelayedView);
        var cashBackDelayedTextView = viewHolder.FindCachedView<TextView>(Resource.Id.cashBackDelayedTextView);
        var stampView = viewHolder.RequireCachedView<View>(Resource.Id.stampView);
        var stampTextView = viewHolder.RequireCachedView<TextView>(Resource.Id.stampText);
        var nPlusOneBadge = viewHolder.RequireCachedView<ConstraintLayout>(Resource.Id.nPlusOneBadgeLayout);
        var nPlusOneTextView = viewHolder.RequireCachedView<TextView>(Resource.Id.nPlusOneTextView);
        var nPlusOneImageView = viewHolder.RequireCachedView<ImageView>(Resource.Id.nPlusOneImageView);
        var nPlusOneSmallImageView = viewHolder.RequireCachedView<ImageView>(Resource.Id.nPlusOneSmallImageView);
        var newBadge = viewHolder.FindCachedView<View>(Resource.Id.cartNewBadge);
        var newBadgeText = viewHolder.FindCachedView<TextView>(Resource.Id.cartSmallNewBadgeText);
        var deleteButton = viewHolder.FindCachedView(Resource.Id.deleteButton);

        // Each badge view follows its own ProductBadge flag in VisibleBadges. The promo, stamps,
        // n+1 and new badges can show together.
        promoView.Visibility = item.VisibleBadges.Contains(ProductBadge.Promo).ToVisibility();
        // At most one of the two cashback views is visible: the plain one when cashback is not
        // delayed, the delayed one otherwise. Both are hidden when IsCashbackAvailable is false.
        cashbackView.Visibility = (item.IsCashbackAvailable && !item.IsDelayedCashback).ToVisibility();
        cashBackDelayedView.Visibility = (item.IsCashbackAvailable && item.IsDelayedCashback).ToVisibility();
        stampView.Visibility = item.VisibleBadges.Contains(ProductBadge.Stamps).ToVisibility();
        nPlusOneBadge.Visibility = item.VisibleBadges.Contains(ProductBadge.NPlusOne).ToVisibility();
        // Exactly one of the small and large n+1 images is visible, whatever the n+1 badge's own
        // visibility is. The parent badge layout decides whether either one is seen.
        nPlusOneSmallImageView.Visibility = item.IsNPlusOneBadgeSmall.ToVisibility();
        nPlusOneImageView.Visibility = (!item.IsNPlusOneBadgeSmall).ToVisibility();
        newBadge.Visibility = item.VisibleBadges.Contains(ProductBadge.New).ToVisibility();
        // The whole badge strip collapses only when VisibleBadges is empty. For example, a set
        // holding only Promo keeps the strip visible with just the promo view shown.
        badgesLayout.Visibility = item.VisibleBadges.Count > 0 ? ViewStates.Visible : ViewStates.Gone;

        productImage.FromUrl(item.ImageUrl);
        productText.Text = item.Title;
        promoDiscountTextView.Text = item.DiscountPercentage;
        cashbackTextView.Text = item.CashbackAmount;
        // Both cashback views get the same amount, because the visibility rules above show at most
        // one of them.
        cashBackDelayedTextView.Text = item.CashbackAmount;
        stampTextView.Text = item.StampsAmount;
        nPlusOneTextView.Text = item.NPlusOneText;
        newBadgeText.Text = item.NewProductText;

        // The first entry re-runs SetBackgroundResource whenever ProductInFavorites changes, so
        // the heart icon follows the favourites state without rebinding the row. Tapping the
        // container opens the item, but tapping the image deletes it, the same as the delete
        // button.
        new EBinding
        {
            () => favoriteButton.SetBackgroundResource(item.FavoritesButtonViewModel.ProductInFavorites
                ? Resource.Drawable.img_favorite_item_selected
                : Resource.Drawable.img_favorite_item),
            { favoriteButton, nameof(favoriteButton.Click), item.FavoritesButtonViewModel.OnHeartClicked },
            { mainContainer, nameof(mainContainer.Click), () => ViewModel.OnUnavailableItemClick(item) },
            { mainImage, nameof(mainImage.Click), () => ViewModel.OnDeleteUnavailableItem(item) },
            { deleteButton, nameof(deleteButton.Click), () => ViewModel.OnDeleteUnavailableItem(item) },
        }.AddTo(disposable);
    }

    /// <summary>
    /// The Unit argument is ignored. Setting SelectedItemId switches the bottom navigation to the
    /// catalog tab instead of pushing a new fragment, so the catalog appears in its own tab.
    /// </summary>
    private void GoToCatalog(Unit _)
    {
        _bottomNavigation.SelectedItemId = Resource.Id.catalog_tabbar_item;
    }

    private void GoToFavorites(Unit unit)
    {
        this.NavigateTo<FavoritesFragment>();
    }

    private void GoToOrder(OrderDetailsViewModel.Parameter parameter)
    {
        this.NavigateTo<OrderDetailsFragment, OrderDetailsViewModel.Parameter>(parameter);
    }

    /// <summary>
    /// The parent fragment manager is awaited before the transaction is built. The cart is hidden
    /// rather than removed, so its view and state survive while checkout is shown on top.
    /// </summary>
    private async Task GoToCheckoutAsync(CheckoutViewModel.Parameter parameter)
    {
        var fragmentManager = await this.GetParentFragmentManagerAsync();
        var transaction = fragmentManager
            .BeginTransaction()
            .Hide(this)
            .Add<CheckoutFragment>(this, parameter.ToNavBundle<CheckoutViewModel.Parameter>());

        // The unnamed back-stack entry makes Back undo the whole transaction: it removes the
        // checkout fragment and shows the cart again.
        transaction.AddToBackStack(null).Commit();
    }

    /// <summary>
    /// Unlike the other transitions here, this one replaces the cart. The cart's view is torn down
    /// and rebuilt when Back pops the entry. Calling AddToBackStack before Replace is fine, because
    /// nothing runs until Commit.
    /// </summary>
    private void GoToItemCard(ProductDetailsViewModel.Parameter parameter)
    {
        var navigation = ParentFragmentManager
            .BeginTransaction()
            .AddToBackStack(null);

        navigation
            .Replace<ProductDetailsFragment>(this, parameter.ToNavBundle<ProductDetailsViewModel.Parameter>())
            .Commit();
    }

    /// <summary>
    /// Uses the same hide-and-add pattern as checkout, so the cart keeps its state under the
    /// replacements screen until Back pops it.
    /// </summary>
    private void NavigateToReplacements(ProductsReplacementViewModel.Parameter parameter)
    {
        var navigation = ParentFragmentManager
            .BeginTransaction()
            .Hide(this);

        navigation
            .Add<ProductsReplacementFragment>(this, parameter.ToNavBundle<ProductsReplacementViewModel.Parameter>())
            .AddToBackStack(null)
            .Commit();
    }

    /// <summary>
    /// The dialog is created through the fragment's own factory and shown in ChildFragmentManager
    /// with no tag, so the cart owns it.
    /// </summary>
    private void OpenAddressCheck(AddressViewModel.Parameter parameter)
    {
        var fragment = _fragmentFactory.Instantiate<AddressFragment>();
        fragment.Arguments = parameter.ToNavBundle();
        fragment.Show(ChildFragmentManager, null);
    }

    private void OpenDeliveryInfo(DeliveryWeightViewModel.Parameter parameter)
    {
        var fragment = _fragmentFactory.Instantiate<DeliveryWeightFragment>();
        fragment.Arguments = parameter.ToNavBundle();
        fragment.Show(ChildFragmentManager, null);
    }

    /// <summary>
    /// Only the positive button reaches the view model, by calling OnClearCartApproved. The
    /// negative handler does nothing beyond the default dismissal.
    /// </summary>
    private void OpenClearCartDialog()
    {
        var dialog = new AlertDialog.Builder(RequireContext());
        dialog.SetTitle(ViewModel.ClearDialogTitle);
        dialog.SetMessage(ViewModel.ClearDialogText);
        dialog.SetPositiveButton(ViewModel.ClearDialogPositiveText, (senderAlert, args) =>
        {
            ViewModel.OnClearCartApproved();
        });
        dialog.SetNegativeButton(ViewModel.ClearDialogNegativeText, (s, a) => { });
        dialog.Create().Show();
    }

    /// <summary>
    /// The item is captured by the positive handler, so the dialog deletes the row it was opened
    /// for. The buttons reuse the clear-cart button texts.
    /// </summary>
    private void OpenDeleteItemDialog(CartItemViewModel item)
    {
        var dialog = new AlertDialog.Builder(RequireContext());
        dialog.SetTitle(ViewModel.DeleteItemDialogTitle);
        dialog.SetMessage(ViewModel.DeleteItemDialogText);
        dialog.SetPositiveButton(ViewModel.ClearDialogPositiveText, (senderAlert, args) =>
        {
            ViewModel.OnDeleteItem(item);
        });
        dialog.SetNegativeButton(ViewModel.ClearDialogNegativeText, (s, a) => { });
        dialog.Create().Show();
    }

    /// <summary>
    /// Null, empty or whitespace text hides the view and leaves its old text in place. For example,
    /// "  " hides it, while "5 items" shows it and sets the text.
    /// </summary>
    private static void HideOrSet(TextView textView, string text)
    {
        var empty = string.IsNullOrWhiteSpace(text);
        textView.Visibility = (!empty).BoolToVisible();
        if (!empty)
        {
            textView.Text = text;
        }
    }

    /// <summary>
    /// Like HideOrSet, but the view also stays hidden when hasFreeDeliveryText is true. Non-empty
    /// text is still written in that case, so the view holds current text if it is shown later.
    /// </summary>
    private static void HideOrSetFreeDeliveryTextView(TextView textView, string text, bool hasFreeDeliveryText)
    {
        var empty = string.IsNullOrWhiteSpace(text);
        textView.Visibility = (!empty && !hasFreeDeliveryText).BoolToVisible();
        if (!empty)
        {
            textView.Text = text;
        }
    }

    private void OpenLoyaltyPolicy(InfoPageViewModel.Parameter parameter)
    {
        ParentFragmentManager
            .BeginTransaction()
            .Hide(this)
            .Add<InfoPageFragment>(this, parameter.ToNavBundle<InfoPageViewModel.Parameter>())
            .AddToBackStack(null)
            .Commit();
    }

    /// <summary>
    /// The value is applied first, then the drawable is chosen from the progress status. Free gets
    /// the full-progress drawable, SpendMore and Overweight share the ellipse drawable, and
    /// NoFreeService gets the yellow one.
    /// </summary>
    private void SetReceiveMethodProgress(int progress)
    {
        SetProgress(progress);
        _receiveMethodProgress.ProgressDrawable = ViewModel.GetProgressStatus() switch
        {
            ProgressState.Free => ContextCompat.GetDrawable(RequireContext(), Resource.Drawable.max_progress),
            ProgressState.SpendMore => ContextCompat.GetDrawable(RequireContext(), Resource.Drawable.progress_ellipse),
            ProgressState.Overweight => ContextCompat.GetDrawable(RequireContext(), Resource.Drawable.progress_ellipse),
            ProgressState.NoFreeService => ContextCompat.GetDrawable(RequireContext(), Resource.Drawable.progress_ellipse_yellow),
        };

        // Only Overweight shows the weight-info icon and the far icon. Every other status goes
        // back to the icon for the current receive mode.
        if (ViewModel.GetProgressStatus() is ProgressState.Overweight)
        {
            SetProgressOverweightState();
        }
        else
        {
            SetProgressDefaultState();
        }
    }

    private  void SetProgress(int progress)
    {
        // ProgressBar.SetProgress(int, bool) exists only from Android N (API 24). Passing false
        // sets the value without animation, and older versions fall back to the Progress property.
        if (OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.N))
        {
            _receiveMethodProgress?.SetProgress(progress, false);
        }
        else
        {
            _receiveMethodProgress.Progress = progress;
        }
    }
    
    private void SetProgressOverweightState()
    {
        _weightInfoImageView.Visibility = ViewStates.Visible;
        _receiveMethodImageView.SetImageResource(Resource.Mipmap.ic_progress_far);
    }

    /// <summary>
    /// Maps the receive mode to its icon: shop pickup, car pickup and delivery each have one, and
    /// any other mode gets the pedestrian icon. The weight-info icon is hidden here because this
    /// state is never overweight.
    /// </summary>
    private void SetProgressDefaultState()
    {
        _weightInfoImageView.Visibility = ViewStates.Gone;
        _receiveMethodImageView.SetImageResource(ViewModel.ReceiveMode switch
        {
            Lanmerio.Common.Ecom.AddressStoreSelection.ReceivingMethod.ShopPickup => Resource.Mipmap.ic_progress_self,
            Lanmerio.Common.Ecom.AddressStoreSelection.ReceivingMethod.CarPickup => Resource.Mipmap.ic_progress_car,
            Lanmerio.Common.Ecom.AddressStoreSelection.ReceivingMethod.Delivery => Resource.Mipmap.ic_progress_depot,
            _ => Resource.Mipmap.ic_progress_pedestrian
        });
    }

    /// <summary>
    /// Reuses the quantity dialog from ProductItemViewHolder, handing it this fragment's inflater
    /// and context.
    /// </summary>
    private void ShowQtyRecommendationsInputDialog(ProductItemViewModel vm)
    {
        ProductItemViewHolder.ShowQtyInputDialog(vm, LayoutInflater, Context);
    }

    /// <summary>
    /// The two stamps screens of the cart: the stamps service out of reach, or the products stamps
    /// can be spent on.
    /// </summary>
    private enum LoyaltyCashbackType
    {
        Spent,
        Scan
    }

    private void OpenLoyaltyCashback(BrokerToken token, LoyaltyCashbackType type)
    {
        // Spent opens the no-connection stamps screen, and any other value opens the withdraw
        // screen. Both are created with the parent manager's factory but shown in this fragment's
        // ChildFragmentManager.
        DialogFragment dialog = type == LoyaltyCashbackType.Spent
            ? ParentFragmentManager.FragmentFactory.Instantiate<StampsComarchNoConnectFragment>()
            : ParentFragmentManager.FragmentFactory.Instantiate<WithdrawStampsFragment>();
        // The broker token is the dialog's only argument, so the dialog reads its content through
        // the token.
        dialog.Arguments = token.ToNavBundle();
        dialog.Show(ChildFragmentManager, null);
    }

    /// <summary>
    /// Points at the receive methods with the highlight screen the view model describes.
    /// </summary>
    private void HighlightReceiveMethods(BrokerToken token)
    {
        // Unlike the other dialogs here, this one is shown in ParentFragmentManager, so it belongs
        // to the parent rather than to the cart's child manager.
        var fragment = ParentFragmentManager.FragmentFactory.Instantiate<HighlightScreenFragment>();
        fragment.Arguments = token.ToNavBundle();
        fragment.Show(ParentFragmentManager, null);
    }

    /// <summary>
    /// Binds the cart's texts, states and buttons to the view model for the life of the view.
    /// </summary>
    private void SetupBinding()
    {
        // Maps each visual state to the layout shown for it, starting from the view model's
        // current state. The trigger in the binding below calls SwitchState on later changes.
        var stateSwitch = new VisibilitySwitch.VisibilitySwitch<VisualState>(ViewModel.State)
        {
            { VisualState.Default, _defaultLayout },
            { VisualState.Error, _errorLayout },
            { VisualState.InProgress, _progressLayout },
            { VisualState.Empty, _emptyScrollView }
        };

        // The receive-method view gets its own binding, tied to the view lifecycle rather than to
        // the fragment.
        _receiveMethodView.Bind(ViewModel.ReceiveMethodViewModel, ViewLifecycleOwner);

        // Entries written as a view property == a view-model property push view-model values into
        // the view. Plain calls, such as SwitchState, re-run when the properties they read change.
        // Entries of the form view, event, handler wire clicks to view-model commands.
        // AutoDisposeOnDestroy ends all of them with ViewLifecycleOwner, so no binding outlives
        // the view it writes to.
        new EBinding
        {
            () => stateSwitch.SwitchState(ViewModel.State),
            () => UpdateTabBarVisibility(ViewModel.TabBarVisible),
            () => SetCheckoutButtonColor(ViewModel.IsWeightValid, ViewModel.OrderEnabled),

            () => _toolbarItemCount.Text == ViewModel.TotalItemsCountText,
            () => _toolbarClearButton.Text == ViewModel.ClearButtonText,
            () => _toolbarClearButton.Visibility == Converter.BoolToVisible(ViewModel.IsClearButtonVisible),

            () => _emptyToolbarTitle.Text == ViewModel.EmptyCartTitle,
            () => _emptyTitle.Text == ViewModel.EmptyTitle,
            () => _goToCatalogButton.Text == ViewModel.GoToCatalogButtonText,
            () => _goToFavoritesButton.Text == ViewModel.GoToFavoritesButtonText,
            () => _goToFavoritesButton.Visibility == Converter.BoolToVisible(ViewModel.IsFavoritesAvailable),
            () => _retryLastOrderButton.Visibility == Converter.BoolToVisible(ViewModel.IsLastCompletedOrderAvailable),
            () => _cartRetryTitle.Text == ViewModel.ErrorTitle,
            () => _minPriceOrderText.Text == ViewModel.MinOrderSumText,

            () => _warningSnack.Text == ViewModel.WarningMessage,
            () => _warningSnack.Visibility == Converter.BoolToVisible(ViewModel.IsWarningVisible),
            () => _adultWarningSnackView.Text == ViewModel.AdultInCartText,
            () => _adultWarningSnackView.Visibility == Converter.BoolToVisible(ViewModel.IsAdultInCart),
            () => _overweightSnack.Text == ViewModel.OverweightWarningMessage,
            () => _overweightSnack.Visibility == Converter.BoolToVisible(ViewModel.IsOverweightWarningVisible),

            () => _itemsUnavailableHeader.Visibility == Converter.BoolToVisible(ViewModel.HasUnavailableItems),
            () => _itemsUnavailableHeaderText.Text == ViewModel.ItemsUnavailableHeader,
            () => _showReplacementButton.Text == ViewModel.FindReplacementText,
            () => _showReplacementButton.Visibility == Converter.BoolToVisible(ViewModel.HasReplacements),

            () => _totalHeader.Text == ViewModel.TotalHeaderText,
            () => _totalItemsPriceText.Text == ViewModel.TotalItemsPriceText,
            () => _totalItemsPrice.Text == ViewModel.TotalItemsPrice,
            () => _totalCartItemsPriceText.Text == ViewModel.TotalInCartTitle,
            () => _totalCartItemsPrice.Text == ViewModel.TotalInCartOrderPrice,
            () => _totalReservedItemsPriceText.Text == ViewModel.TotalReservedTitle,
            () => _totalReservedItemsPrice.Text == ViewModel.TotalReservedOrderPrice,
            () => _expandedPriceTopDividerView.Visibility == Converter.BoolToVisible(ViewModel.IsExpanded),
            () => _expandedPriceBottomDividerView.Visibility == Converter.BoolToVisible(ViewModel.IsExpanded),
            () => _totalCartItemsPriceText.Visibility == Converter.BoolToVisible(ViewModel.IsExpanded),
            () => _totalCartItemsPrice.Visibility == Converter.BoolToVisible(ViewModel.IsExpanded),
            () => _totalReservedItemsPriceText.Visibility == Converter.BoolToVisible(ViewModel.IsExpanded),
            () => _totalReservedItemsPrice.Visibility == Converter.BoolToVisible(ViewModel.IsExpanded),
            () => _totalDiscountTitle.Text == ViewModel.TotalDiscountTitle,
            () => _totalDiscount.Text == ViewModel.TotalDiscount,
            () => _totalDiscountTitle.Visibility == Converter.BoolToVisible(ViewModel.HasDiscount),
            () => _totalDiscount.Visibility == Converter.BoolToVisible(ViewModel.HasDiscount),
            () => _discountItems.Visibility == Converter.BoolToVisible(ViewModel.HasDiscountItems),

            () => _totalOrderPriceText.Text == ViewModel.TotalOrderPriceText,
            () => _totalOrderPrice.Text == ViewModel.TotalOrderPrice,
            () => _totalItemCountText.Text == ViewModel.TotalItemsCountText,
            () => _totalOrderWeightText.Text == ViewModel.TotalItemsWeightText,
            () => _totalOrderWeight.Text == ViewModel.TotalItemsWeight,
            () => _deliveryPriceText.Text == ViewModel.ReceivingMethodPriceText,
            () => _deliveryPrice.Text == ViewModel.DeliveryPrice,
            () => _deliveryInfo.Visibility == Converter.BoolToVisible(ViewModel.IsDeliveryInfoVisible),
            () => _totalPriceText.Text == ViewModel.TotalPriceText,
            () => _totalPrice.Text == ViewModel.TotalPrice,
            () => _totalPriceOnButton.Text == ViewModel.TotalPrice,
            () => _countAndWeight.Text == ViewModel.CountAndWeightTitle,
            () => _goToCheckoutText.Text == ViewModel.GoToCheckoutTitle,

            { _toolbarClearButton, nameof(View.Click), ViewModel.OnClearCartClick },
            { _goToCatalogButton, nameof(View.Click), ViewModel.OnGoToCatalogClick },
            { _goToFavoritesButton, nameof(View.Click), ViewModel.OnGoToFavoritesClick },
            { _retryLastOrderButton, nameof(View.Click), ViewModel.OnGoToOrderClick },
            { _showReplacementButton, nameof(View.Click), ViewModel.GoToReplacements },
            { _totalHeader, nameof(View.Click), ViewModel.OnSwitchIsExpanded },
            { _deliveryInfo, nameof(View.Click), ViewModel.OnDeliveryInfoClicked },
            { _buttonContentView, nameof(View.Click), ViewModel.OnGoToCheckoutClick }
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }
}
