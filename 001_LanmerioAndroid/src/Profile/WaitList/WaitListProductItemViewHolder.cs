/*
 * Shows one product row of the wait list and ties it to a ProductItemViewModel. The constructor
 * looks up every child view once, several of them inside nested containers: the price block, the
 * adding block, the adding state and the promo layout. BindData then fills those views from the
 * view model in two ways. Image, rating, prices and badges are assigned once, while the bell,
 * unsubscribe, quantity and hint views get EBinding bindings. The bindings and a command
 * subscription are all registered on the caller's CompositeDisposable, so disposing it detaches
 * the row from that item. The quantity buttons go through small handlers that either trigger view
 * model commands or flash the hint label. AddFragmentManagerAndLifecycleOwner must supply a
 * fragment manager before the available-shops command fires, because that popup is shown on it.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.WaitList;
using Lanmerio.Android.Ecom.Product;
using DryIoc;
using EBind;

namespace Lanmerio.Android.Profile.WaitList;

/// <summary>
/// Holds cached references to a product card's views so that rebinding to another item does no view
/// lookups.
/// </summary>
internal sealed class WaitListProductItemViewHolder : CachingViewHolder
{
  private readonly ImageView _favoriteButton;
  private readonly ImageView _productImage;
  private readonly LinearLayout _ratingLayout;
  private readonly ImageView _starImageView;
  private readonly TextView _ratingTextView;
  private readonly ImageView _cloudImageView;
  private readonly TextView _reviewCountTextView;
  /// <summary>
  /// Declared nullable, but the view-based constructor always assigns it through RequireView, and
  /// later code dereferences it with the null-forgiving operator.
  /// </summary>
  private readonly TextView? _titleLabel;
  private readonly ConstraintLayout? _defaultStateView;

  private readonly TextView _oldPriceLabel;
  private readonly View _oldPriceCrossingLine;

  private readonly TextView _priceLabel;

  private readonly View _actionClickableView;

  private readonly View _addingStateView;
  private readonly AppCompatImageButton _increaseButton;
  private readonly TextView _countLabel;
  private readonly LinearLayout _promoLayout;
  private readonly AppCompatImageButton _decreaseButton;
  private readonly TextView _weightGoodsBasketStep;
  private readonly ConstraintLayout _discountLayout;
  private readonly TextView _discountTextview;
  private readonly TextView _discountEndDate;
  private readonly TextView _discountByLoyaltyProgram;
  private readonly ConstraintLayout _cashbackLayout;
  private readonly TextView _cashbackTextView;
  private readonly View _delayedCashbackLayout;
  private readonly TextView _delayedCashbackTextView;
  private readonly ConstraintLayout _stampsLayout;
  private readonly TextView _stampsTextView;
  private readonly ConstraintLayout _nPlusOneLayout;
  private readonly TextView _nPlusOneTextView;
  private readonly ImageView _nPlusOneBigBadge;
  private readonly ImageView _nPlusOneSmallBadge;
  private readonly ConstraintLayout _newProductLayout;
  private readonly TextView _newProductTextView;

  /// <summary>
  /// Container for the old price, current price, promo layout and weight step label, which are all
  /// looked up inside it rather than in the whole item view.
  /// </summary>
  private readonly View? _priceView;
  private readonly View? _addingBlockView;

  private readonly TextView _priceSubTotal;

  /// <summary>
  /// Stays null until AddFragmentManagerAndLifecycleOwner is called, and OpenAvailableShopsPopup
  /// shows its bottom sheet on this value.
  /// </summary>
  private FragmentManager? _fragmentManager;
  private ILifecycleOwner? _lifecycleOwner;

  private readonly HighlightedTextView _hintLabel;
  private readonly ImageView _bellButton;
  private readonly AppCompatButton _unsubscribeButton;

  /// <summary>
  /// Runtime constructor for wrapping an existing Java peer; it leaves every view field unassigned.
  /// </summary>
  public WaitListProductItemViewHolder(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
  {
  }

  /// <summary>
  /// Resolves each child view through RequireView, in the order the nested containers need: price
  /// and adding block first, then the views inside them.
  /// </summary>
  public WaitListProductItemViewHolder(View itemView) : base(itemView)
  {

    _favoriteButton = itemView.RequireView<ImageView>(Lanmerio.Android.Resource.Id.favoriteButton);
    _bellButton = itemView.RequireView<ImageView>(Lanmerio.Android.Resource.Id.bellButton);
    _unsubscribeButton = itemView.RequireView<AppCompatButton>(Lanmerio.Android.Resource.Id.unsubscribeButton);

    _productImage = itemView.RequireView<ImageView>(Lanmerio.Android.Resource.Id.product_image);
    _ratingLayout = itemView.RequireView<LinearLayout>(Lanmerio.Android.Resource.Id.rating_layout);
    _starImageView = itemView.RequireView<ImageView>(Lanmerio.Android.Resource.Id.star);
    _ratingTextView = itemView.RequireView<TextView>(Lanmerio.Android.Resource.Id.rating_textview);

    _cloudImageView = itemView.RequireView<ImageView>(Lanmerio.Android.Resource.Id.cloud_image);
    _reviewCountTextView = itemView.RequireView<TextView>(Lanmerio.Android.Resource.Id.reviews_count_textview);
    _hintLabel = itemView.RequireView<HighlightedTextView>(Lanmerio.Android.Resource.Id.cannot_add_to_cart_label);

    _priceSubTotal = itemView.RequireView<TextView>(Lanmerio.Android.Resource.Id.price_sub_total);

    _titleLabel = itemView.RequireView<TextView>(Lanmerio.Android.Resource.Id.product_name);
    _priceView = itemView.RequireView<ConstraintLayout>(Lanmerio.Android.Resource.Id.price);
    _addingBlockView = itemView.RequireView<ConstraintLayout>(Lanmerio.Android.Resource.Id.adding_block);

    // Looked up under _priceView, so the sale layout has to sit inside the price container in the
    // layout resource.
    _promoLayout = _priceView.RequireView<LinearLayout>(Lanmerio.Android.Resource.Id.sale_layout);

    _defaultStateView = _addingBlockView.RequireView<ConstraintLayout>(Lanmerio.Android.Resource.Id.defaultStateView);

    _oldPriceLabel = _priceView.RequireView<TextView>(Lanmerio.Android.Resource.Id.old_price);
    _oldPriceCrossingLine = _priceView.RequireView<View>(Lanmerio.Android.Resource.Id.crossingLine);

    _priceLabel = _priceView.RequireView<TextView>(Lanmerio.Android.Resource.Id.price_text);

    // The add-to-cart tap target lives inside the default (nothing in cart) state, so it
    // disappears whenever that state is hidden.
    _actionClickableView = _defaultStateView.RequireView<View>(Lanmerio.Android.Resource.Id.actionClickableView);

    _addingStateView = itemView.RequireView<View>(Resource.Id.adding_state);
    _increaseButton = _addingStateView.RequireView<AppCompatImageButton>(Lanmerio.Android.Resource.Id.increaseButton);
    _countLabel = _addingStateView.RequireView<TextView>(Lanmerio.Android.Resource.Id.itemCount);
    _decreaseButton = _addingStateView.RequireView<AppCompatImageButton>(Lanmerio.Android.Resource.Id.decreaseButton);
    _weightGoodsBasketStep = _priceView.RequireView<TextView>(Lanmerio.Android.Resource.Id.weight_goods_basket_step);

    _discountLayout = itemView.RequireView<ConstraintLayout>(Lanmerio.Android.Resource.Id.discount_layout);
    _discountTextview = itemView.RequireView<TextView>(Lanmerio.Android.Resource.Id.discount_textview);
    _discountEndDate = _promoLayout.RequireView<TextView>(Lanmerio.Android.Resource.Id.disount_end_date);
    _discountByLoyaltyProgram = _promoLayout.RequireView<TextView>(Lanmerio.Android.Resource.Id.by_loyalty_program_textview);

    _cashbackLayout = itemView.RequireView<ConstraintLayout>(Lanmerio.Android.Resource.Id.cashback_badge);
    _cashbackTextView = itemView.RequireView<TextView>(Lanmerio.Android.Resource.Id.cashback_textview);

    _delayedCashbackLayout = itemView.RequireView<View>(Resource.Id.delayed_cashback_badge);
    _delayedCashbackTextView = itemView.RequireView<TextView>(Resource.Id.delayed_cashback_textview);

    _nPlusOneLayout = itemView.RequireView<ConstraintLayout>(Lanmerio.Android.Resource.Id.n_plus_one_layout);
    _nPlusOneTextView = itemView.RequireView<TextView>(Lanmerio.Android.Resource.Id.n_plus_one_badge_granted_goods_textview);
    _nPlusOneBigBadge = itemView.RequireView<ImageView>(Lanmerio.Android.Resource.Id.n_plus_one_big_badge);
    _nPlusOneSmallBadge = itemView.RequireView<ImageView>(Lanmerio.Android.Resource.Id.n_plus_one_small_badge);

    _stampsLayout = itemView.RequireView<ConstraintLayout>(Lanmerio.Android.Resource.Id.product_card_stamps);
    _stampsTextView = itemView.RequireView<TextView>(Lanmerio.Android.Resource.Id.product_card_stamps_text);

    _newProductLayout = itemView.RequireView<ConstraintLayout>(Lanmerio.Android.Resource.Id.product_card_new);
    _newProductTextView = itemView.RequireView<TextView>(Lanmerio.Android.Resource.Id.new_text);

    // Starts the hint hidden so a fresh row never shows it before any quantity action.
    _hintLabel.DismissImmediate();
  }

  /// <summary>
  /// Called on every bind of a recycled row. All bindings and subscriptions are added to the
  /// caller-owned disposable, which must be disposed before rebinding so that handlers from the
  /// previous item stop writing to these views.
  /// </summary>
  public void BindData(
      IYandexMetricaScreenViewModel screenViewModel,
      ProductItemViewModel productItemViewModel,
      CompositeDisposable disposable,
      UICommand<ProductItemViewModel> showQtyDialogCommand
      )
  {
    // Reports the product as viewed on the given analytics screen each time the row is bound.
    productItemViewModel.ProductWasViewed(screenViewModel);

    // Clears any hint still showing from the item this holder displayed before.
    _hintLabel.DismissImmediate();

    _productImage.FromUrlAnimated(productItemViewModel.ImageUrl);

    _ratingLayout.Visibility = productItemViewModel.HasRating.ToVisibility();
    _ratingTextView.Text = productItemViewModel.Rating;
    _reviewCountTextView.Text = productItemViewModel.ReviewsCount;

    // The chained assignment gives all three views the same visibility. The bound
    // ItemsInCartChanged later sets _defaultStateView and _addingStateView again from the cart
    // count.
    _defaultStateView!.Visibility = _addingStateView.Visibility = _addingBlockView!.Visibility = (productItemViewModel.InStock || productItemViewModel.ReceivingMethodNotSelected).BoolToVisible();
    // Reads InStock from the underlying Product, not from the view model property used on the
    // lines around it.
    _actionClickableView.Visibility = productItemViewModel.Product.InStock.BoolToVisible();
    // Invisible rather than Gone, so an in-stock row keeps the button's space in the layout.
    _unsubscribeButton.Visibility = productItemViewModel.InStock ? ViewStates.Invisible : ViewStates.Visible;

    _titleLabel!.Text = productItemViewModel.Name;
    SetPrice(productItemViewModel);
    // Passes the stock flag; the price color only changes when the item is in stock.
    SetOutOfStock(productItemViewModel.InStock);

    if (_favoriteButton != null)
    {
      // Switches the heart drawable between filled and outline from ProductInFavorites, and routes
      // clicks to OnHeartClicked.
      new EBinding()
          .Add(() => _favoriteButton.SetBackgroundResource(productItemViewModel.FavoritesButtonViewModel.ProductInFavorites
              ? Lanmerio.Android.Resource.Drawable.ic_favorites_filled_red
              : Lanmerio.Android.Resource.Drawable.ic_favorites))
          .Add(_favoriteButton, nameof(_favoriteButton.Click), productItemViewModel.FavoritesButtonViewModel.OnHeartClicked)
          .AddTo(disposable);
    }

    // Reassigned on every bind so the popup is anchored to this holder's bell button, not to one
    // left over from an earlier bind.
    productItemViewModel.SubscribeProductButtonViewModel.ShowPopup = () => WaitListButtonPopup.Show(_bellButton, true);

    // Bindings added after the OneWay flag keep tracking the view model and re-run when its
    // properties change.
    new EBinding()
        .Add(() => _bellButton.Visibility == (productItemViewModel.SubscribeProductButtonViewModel.ProductInWaitList && productItemViewModel.InStock).BoolToVisible())
        .Add(() => _bellButton.SetBackgroundResource(Lanmerio.Android.Resource.Drawable.ic_bell_filled_green))
        .Add(_bellButton, nameof(_bellButton.Click), productItemViewModel.SubscribeProductButtonViewModel.OnButtonClicked)
        .Add(() => _unsubscribeButton.Text == SubscribeProductButtonViewModel.UnsubscribeText)
        .Add(_unsubscribeButton, nameof(_unsubscribeButton.Click), productItemViewModel.SubscribeProductButtonViewModel.OnButtonClicked)
        .Add(EBind.EqualityFlag.OneWay)
        .Add(() => _countLabel.Text == productItemViewModel.ItemsInCartCountPresentation)
        .Add(() => _hintLabel.AttributedText == productItemViewModel.NoMoreGoods)
        .Add(() => _priceSubTotal.Text == productItemViewModel.SubTotalPrice)
        .Add(() => _increaseButton.Selected == !productItemViewModel.CanAdd)
        .Add(() => _decreaseButton.Selected == !productItemViewModel.CanRemove)
        .Add(() => SetShadow(!productItemViewModel.InStock && !productItemViewModel.ReceivingMethodNotSelected))
        .Add(() => ItemsInCartChanged(productItemViewModel.ItemsInCartCount, productItemViewModel.IsChangeQtyVisible))
        .Add(() => OnItemsInCartCountChanged(productItemViewModel.ItemsInCartCount, productItemViewModel.IsChangeQtyVisible))
        .Add(_actionClickableView, nameof(_actionClickableView.Click), productItemViewModel.AddToCart)
        .Add(_increaseButton, nameof(_increaseButton.Click), () => OnIncreaseButtonClicked(productItemViewModel))
        .Add(_decreaseButton, nameof(_decreaseButton.Click), () => OnDecreaseButtonClicked(productItemViewModel))
        .Add(_addingStateView, nameof(_addingStateView.Click), () => showQtyDialogCommand.Trigger(productItemViewModel))
        .AddTo(disposable);

    // The promo layout needs both InStock and SaleAndInStock to be true; otherwise it is hidden.
    _promoLayout.Visibility = (productItemViewModel.InStock && productItemViewModel.SaleAndInStock).ToVisibility();

    _discountByLoyaltyProgram.Text = productItemViewModel.ByLoyaltyProgramText;
    _discountTextview.Text = productItemViewModel.DiscountValue;
    _discountEndDate.Text = productItemViewModel.DiscountEndDate;
    // Each badge layout is shown only when VisibleBadges contains its ProductBadge value, so an
    // empty badge collection hides all six of them.
    _discountLayout.Visibility = productItemViewModel.VisibleBadges.Contains(ProductBadge.Discount).ToVisibility();
    _cashbackLayout.Visibility = productItemViewModel.VisibleBadges.Contains(ProductBadge.Cashback).ToVisibility();
    _delayedCashbackLayout.Visibility = productItemViewModel.VisibleBadges.Contains(ProductBadge.DelayedCashback).ToVisibility();
    _stampsLayout.Visibility = productItemViewModel.VisibleBadges.Contains(ProductBadge.Stamps).ToVisibility();
    _newProductLayout.Visibility = productItemViewModel.VisibleBadges.Contains(ProductBadge.NewProduct).ToVisibility();
    _nPlusOneLayout.Visibility = productItemViewModel.VisibleBadges.Contains(ProductBadge.NPlusOne).ToVisibility();
    _nPlusOneSmallBadge.Visibility = productItemViewModel.IsNPlusOneBadgeSmall.ToVisibility();
    _nPlusOneBigBadge.Visibility = (!productItemViewModel.IsNPlusOneBadgeSmall).ToVisibility();
    _cashbackTextView.Text = productItemViewModel.CashbackAmount;
    // Both cashback badges show the same amount. VisibleBadges decides which of the two layouts is
    // visible.
    _delayedCashbackTextView.Text = productItemViewModel.CashbackAmount;
    _stampsTextView.Text = productItemViewModel.StampsAmount;
    _nPlusOneTextView.Text = productItemViewModel.NPlusOneText;
    _newProductTextView.Text = productItemViewModel.NewProductText;

    // Needs both flags to be visible. The text is updated only when the unit-type flag is set;
    // when it is not, the label is hidden and keeps its previous text.
    _weightGoodsBasketStep.Visibility = (productItemViewModel.IsUnitTypeShownAtRecomendations && productItemViewModel.IsPriceAndActionsVisible).ToVisibility();
    if (productItemViewModel.IsUnitTypeShownAtRecomendations)
    {
      _weightGoodsBasketStep.Text = productItemViewModel.PerUnitAlias;
    }

    // Tied to the same disposable, so popup requests from an item stop once that bind is disposed.
    productItemViewModel.OpenAvailableShopsCommand.SafeSubscribe(OpenAvailableShopsPopup, disposable);
  }

  /// <summary>
  /// Must run before the available-shops command fires. Only the fragment manager is read by the
  /// code here.
  /// </summary>
  public void AddFragmentManagerAndLifecycleOwner(FragmentManager? fragmentManager, ILifecycleOwner? lifecycleOwner)
  {
    _fragmentManager = fragmentManager;
    _lifecycleOwner = lifecycleOwner;
  }

  /// <summary>
  /// Dims the image and title to half opacity when enabled is true. For example, an out-of-stock
  /// item whose receiving method is selected gives true and an alpha of 0.5. The bell is always
  /// reset to full opacity, so it stays prominent on a dimmed row.
  /// </summary>
  private void SetShadow(bool enabled)
  {
    _productImage.Alpha = enabled ? 0.5f : 1.0f;
    _titleLabel!.Alpha = enabled ? 0.5f : 1.0f;
    _bellButton.Alpha = 1.0f;
    _bellButton.ImageAlpha = 255;
  }

  /// <summary>
  /// Shows the hint for three seconds whenever the view model reports the quantity-change lock; the
  /// count itself plays no part in this.
  /// </summary>
  private void OnItemsInCartCountChanged(double itemsInCartCount, bool viewModelActionLock)
  {
    if (viewModelActionLock)
    {
      _hintLabel.ShowFor(TimeSpan.FromSeconds(3), 250, 0);
    }
  }

  /// <summary>
  /// Builds the bottom sheet through the DI-resolved FragmentFactory, so the fragment gets its
  /// dependencies. It passes the parameter as navigation arguments and shows the sheet with a null
  /// tag.
  /// </summary>
  private void OpenAvailableShopsPopup(AvailableShopsPopupViewModel.Parameter parameter)
  {
    var bottomSheetFragment = (AvailableShopsPopupFragment)DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<FragmentFactory>().Instantiate<AvailableShopsPopupFragment>();
    bottomSheetFragment.Arguments = parameter.ToNavBundle();
    bottomSheetFragment.Show(_fragmentManager, null);
  }

  /// <summary>
  /// Sets the price text to black only when the flag is true. When it is false, the current color
  /// is left as it is.
  /// </summary>
  private void SetOutOfStock(bool isQtyControlsVisible)
  {
    if (isQtyControlsVisible)
    {
      _priceLabel.SetTextColor(Color.ParseColor("#000000"));
    }
  }

  /// <summary>
  /// Fills the old and current price and toggles the sale-related labels. It then repositions the
  /// price inside _defaultStateView: a vertical bias of 1 pushes the price to the bottom of its
  /// vertical constraints when a sale is active, and 0.5 centers it otherwise.
  /// </summary>
  private void SetPrice(ProductItemViewModel productItemViewModel)
  {
    _oldPriceLabel.Text = productItemViewModel.OldPrice;
    _priceLabel.Text = productItemViewModel.Price;

    _discountByLoyaltyProgram.Visibility = productItemViewModel.LoyaltySaleAndInStock.ToVisibility();
    _discountEndDate.Visibility = productItemViewModel.SaleAndInStock.ToVisibility();

    _oldPriceLabel.Visibility = productItemViewModel.SaleAndInStock.ToVisibility();
    _oldPriceCrossingLine.Visibility = productItemViewModel.SaleAndInStock.ToVisibility();

    var set = new ConstraintSet();
    // The set is cloned from the live layout first, so applying it changes only the price's bias
    // and keeps every other constraint.
    set.Clone(_defaultStateView);
    set.SetVerticalBias(_priceLabel.Id, productItemViewModel.IsSaleActive ? 1 : 0.5F);
    set.ApplyTo(_defaultStateView);
  }

  /// <summary>
  /// The count is a double, so fractional amounts of weighed goods count as well. For example, 0.5
  /// is greater than 0 and shows the quantity controls, while 0 shows the default add state. Both
  /// states are always set together, so exactly one of them is visible.
  /// </summary>
  private void ItemsInCartChanged(double count, bool viewModelActionLock)
  {
    var quantityControlsShouldBeVisible = count > 0;
    _defaultStateView.SetVisibility(!quantityControlsShouldBeVisible);
    _addingStateView.SetVisibility(quantityControlsShouldBeVisible);

    if (viewModelActionLock)
    {
      _hintLabel.ShowFor(TimeSpan.FromSeconds(3), 250, 0);
    }
  }

  /// <summary>
  /// Adds one item when CanAdd is true. Otherwise it explains the refusal by showing the hint for
  /// three seconds, since the increase button is only drawn as selected and stays clickable.
  /// </summary>
  private void OnIncreaseButtonClicked(ProductItemViewModel vm)
  {
    if (vm.CanAdd)
    {
      vm.AddOneItemToCartCommand.Trigger();
    }
    else
    {
      _hintLabel.ShowFor(TimeSpan.FromSeconds(3), 250, 0);
    }
  }

  /// <summary>
  /// Triggers the remove command only when CanRemove is true. Otherwise the click does nothing and
  /// no hint is shown.
  /// </summary>
  private void OnDecreaseButtonClicked(ProductItemViewModel vm)
  {
    if (vm.CanRemove)
    {
      vm.RemoveOneItemFromCartCommand.Trigger();
    }
  }

  private void OnRatingClicked(ProductItemViewModel vm)
  {
  }
}
