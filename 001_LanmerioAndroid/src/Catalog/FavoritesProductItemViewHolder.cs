/*
 * Fills one row of a favorites product list from a ProductItemViewModel. The constructor looks up
 * every child view once. BindData then writes one-off values such as the image, title, prices,
 * badges and promo texts, and wires EBind expressions and click handlers for the heart, the
 * wait-list bell and unsubscribe button, and the cart quantity controls. Every binding and the
 * shops-popup subscription go into the caller's CompositeDisposable, so the caller controls how
 * long they live when the row is rebound. The available-shops popup is shown through the
 * FragmentManager stored by AddFragmentManagerAndLifecycleOwner.
 */
using System;
using System.Reactive.Disposables;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Ecom.Product;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.WaitList;
using DryIoc;
using EBind;

namespace Lanmerio.Android.Catalog
{
    internal sealed class FavoritesProductItemViewHolder : CachingViewHolder
    {
        private readonly ImageView _favoriteButton;
        private readonly ImageView _productImage;
        private readonly LinearLayout _ratingLayout;
        private readonly ImageView _starImageView;
        private readonly TextView _ratingTextView;
        private readonly ImageView _cloudImageView;
        private readonly TextView _reviewCountTextView;
        private readonly TextView _titleLabel;
        private readonly ConstraintLayout _defaultStateView;
        private readonly TextView _oldPriceLabel;
        private readonly View _oldPriceCrossingLine;
        private readonly TextView _priceLabel;
        private readonly View _actionClickableView;
        private readonly View _addingStateView;
        private readonly AppCompatImageButton _increaseButton;
        private readonly TextView _countLabel;
        /// <summary>
        /// Looked up inside _priceView rather than the whole row; the end-date and loyalty-program
        /// labels are found inside it.
        /// </summary>
        private LinearLayout _promoLayout;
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
        private ConstraintLayout _stampsLayout;
        private TextView _stampsTextView;
        private ConstraintLayout _nPlusOneLayout;
        private TextView _nPlusOneTextView;
        private ImageView _nPlusOneBigBadge;
        private ImageView _nPlusOneSmallBadge;
        private readonly ConstraintLayout _newProductLayout;
        private readonly TextView _newProductTextView;
        private readonly View _priceView;
        private readonly View _addingBlockView;
        private readonly TextView _priceSubTotal;
        /// <summary>
        /// Both stay null until AddFragmentManagerAndLifecycleOwner is called. Only
        /// _fragmentManager is read, when the shops popup opens.
        /// </summary>
        private FragmentManager? _fragmentManager;
        private ILifecycleOwner? _lifecycleOwner;
        /// <summary>
        /// Shows the view model's NoMoreGoods text for three seconds when a cart change is locked
        /// or refused.
        /// </summary>
        private readonly HighlightedTextView _hintLabel;
        private readonly ImageView _bellButton;
        private readonly AppCompatButton _unsubscribeButton;

        /// <summary>
        /// Constructor the .NET Android runtime uses to wrap an existing Java object; it assigns
        /// none of the view fields.
        /// </summary>
        public FavoritesProductItemViewHolder(
            IntPtr javaReference,
            JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// RequireView is called on the row or on a sub-container such as _priceView,
        /// _addingBlockView or _addingStateView, so each id is looked up only inside that
        /// container.
        /// </summary>
        public FavoritesProductItemViewHolder(View itemView) : base(itemView)
        {
            _favoriteButton = itemView.RequireView<ImageView>(Resource.Id.favoriteProduct);
            _bellButton = itemView.RequireView<ImageView>(Resource.Id.bellButton);
            _unsubscribeButton = itemView.RequireView<AppCompatButton>(Resource.Id.unsubscribeButton);

            _productImage = itemView.RequireView<ImageView>(Resource.Id.productImage);

            _ratingLayout = itemView.RequireView<LinearLayout>(Resource.Id.ratingLayout);
            _starImageView = itemView.RequireView<ImageView>(Resource.Id.starView);
            _ratingTextView = itemView.RequireView<TextView>(Resource.Id.rating);
            _cloudImageView = itemView.RequireView<ImageView>(Resource.Id.cloudImageView);
            _reviewCountTextView = itemView.RequireView<TextView>(Resource.Id.reviewCount);
            _hintLabel = itemView.RequireView<HighlightedTextView>(Resource.Id.hintLabel);
            _priceSubTotal = itemView.RequireView<TextView>(Resource.Id.priceSubTotal);
            _titleLabel = itemView.RequireView<TextView>(Resource.Id.productTitle);
            _priceView = itemView.RequireView<ConstraintLayout>(Resource.Id.priceLayout);

            _addingBlockView = itemView.RequireView<ConstraintLayout>(Resource.Id.addingBlockView);
            _promoLayout = _priceView.RequireView<LinearLayout>(Resource.Id.promoLayout);
            _defaultStateView = _addingBlockView.RequireView<ConstraintLayout>(Resource.Id.defaultAddingBlock);
            _oldPriceLabel = _priceView.RequireView<TextView>(Resource.Id.oldPrice);
            _oldPriceCrossingLine = _priceView.RequireView<View>(Resource.Id.oldPriceCrossingLine);
            _priceLabel = _priceView.RequireView<TextView>(Resource.Id.price);
            _actionClickableView = _defaultStateView.RequireView<View>(Resource.Id.actionIconClickable);
            _addingStateView = itemView.RequireView<View>(Resource.Id.addingStateView);
            _increaseButton = _addingStateView.RequireView<AppCompatImageButton>(Resource.Id.increaseButton);
            _countLabel = _addingStateView.RequireView<TextView>(Resource.Id.countLabel);
            _decreaseButton = _addingStateView.RequireView<AppCompatImageButton>(Resource.Id.decreaseButton);
            _weightGoodsBasketStep = _priceView.RequireView<TextView>(Resource.Id.weightGoodsStepTextView);

            _discountLayout = itemView.RequireView<ConstraintLayout>(Resource.Id.discountImageView);
            _discountTextview = itemView.RequireView<TextView>(Resource.Id.discountView);
            _discountEndDate = _promoLayout.RequireView<TextView>(Resource.Id.discountedUntil);
            _discountByLoyaltyProgram = _promoLayout.RequireView<TextView>(Resource.Id.discountByLoyaltyProgram);

            _cashbackLayout = itemView.RequireView<ConstraintLayout>(Resource.Id.cashbackLayout);
            _cashbackTextView = itemView.RequireView<TextView>(Resource.Id.cashbackTextView);
            _delayedCashbackLayout = itemView.RequireView<View>(Resource.Id.delayedCashbackLayout);
            _delayedCashbackTextView = itemView.RequireView<TextView>(Resource.Id.delayedCashbackTextView);

            _nPlusOneLayout = itemView.RequireView<ConstraintLayout>(Resource.Id.nPlusOneLayout);
            _nPlusOneTextView = itemView.RequireView<TextView>(Resource.Id.nPlusOneTextView);
            _nPlusOneBigBadge = itemView.RequireView<ImageView>(Resource.Id.nPlusOneStartComponent);
            _nPlusOneSmallBadge = itemView.RequireView<ImageView>(Resource.Id.nPlusOneEndComponent);

            _stampsLayout = itemView.RequireView<ConstraintLayout>(Resource.Id.stampsLayout);
            _stampsTextView = itemView.RequireView<TextView>(Resource.Id.stampsTextView);

            _newProductLayout = itemView.RequireView<ConstraintLayout>(Resource.Id.newProductLayout);
            _newProductTextView = itemView.RequireView<TextView>(Resource.Id.newProductTextView);

            _hintLabel = itemView.RequireView<HighlightedTextView>(Resource.Id.hintLabel);
            // Starts hidden so a new row never opens with the hint showing.
            _hintLabel.DismissImmediate();
        }

        public void BindData(
            IYandexMetricaScreenViewModel screenViewModel,
            ProductItemViewModel productItemViewModel,
            CompositeDisposable disposable,
            UICommand<ProductItemViewModel> showQtyDialogCommand)
        {
            // Runs on every bind, so a recycled row reports a view each time it shows a product.
            productItemViewModel.ProductWasViewed(screenViewModel);

            // Hides any hint still shown for the item this recycled row showed before.
            _hintLabel.DismissImmediate();

            _productImage.FromUrlAnimated(productItemViewModel.ImageUrl);
            _ratingLayout.Visibility = productItemViewModel.HasRating.ToVisibility();
            _ratingTextView.Text = productItemViewModel.Rating;
            _reviewCountTextView.Text = productItemViewModel.ReviewsCount;
            // One chained assignment gives all three containers the same visibility. The
            // ItemsInCartChanged binding below then swaps between the default and adding states.
            _defaultStateView.Visibility = _addingStateView.Visibility = _addingBlockView.Visibility
                = Converter.BoolToVisible(productItemViewModel.InStock || productItemViewModel.ReceivingMethodNotSelected);
            // Invisible rather than gone, so the unsubscribe button keeps its space in the layout
            // while the product is in stock.
            _unsubscribeButton.Visibility = productItemViewModel.InStock ? ViewStates.Invisible : ViewStates.Visible;
            _actionClickableView.Visibility = Converter.BoolToVisible(productItemViewModel.Product.InStock);

            _titleLabel.Text = productItemViewModel.Name;
            SetPrice(productItemViewModel);
            // Passes InStock as the flag; when it is false the price color is left as it was.
            SetOutOfStock(productItemViewModel.InStock);

            if (_favoriteButton != null)
            {
                // The heart icon follows ProductInFavorites, filled when true and outline when
                // false, and a tap calls OnHeartClicked.
                new EBinding()
                    .Add(() =>
                             _favoriteButton.SetBackgroundResource(productItemViewModel.FavoritesButtonViewModel.ProductInFavorites
                                 ? Resource.Drawable.ic_favorite_filled
                                 : Resource.Drawable.ic_favorite))
                    .Add(_favoriteButton, nameof(View.Click),
                         productItemViewModel.FavoritesButtonViewModel.OnHeartClicked)
                    .AddTo(disposable);
            }

            // Replaced on every bind, so the popup anchors to the bell of the row that last bound
            // this view model.
            productItemViewModel.SubscribeProductButtonViewModel.ShowPopup = () =>
                WaitListButtonPopup.Show(_bellButton, showAsDropDown: true);

            // EBind tracks each lambda and applies it again when the view-model values it reads
            // change. Comparison lambdas bind a view property to a view-model value, and
            // method-call lambdas run the call again. Selected on the quantity buttons reflects
            // !CanAdd and !CanRemove, and the click handlers check the same flags.
            new EBinding()
                .Add(() =>
                        _bellButton.Visibility == Converter.BoolToVisible(
                            productItemViewModel.SubscribeProductButtonViewModel.ProductInWaitList &&
                            productItemViewModel.InStock))
                .Add(() =>
                         _bellButton.SetBackgroundResource(Resource.Drawable.normal_bell))
                .Add(_bellButton, nameof(View.Click),
                     productItemViewModel.SubscribeProductButtonViewModel.OnButtonClicked)
                .Add(() =>
                        _unsubscribeButton.Text == (productItemViewModel
                             .SubscribeProductButtonViewModel
                             .ProductInWaitList
                            ? SubscribeProductButtonViewModel.UnsubscribeText
                            : SubscribeProductButtonViewModel.ToWaitListText))
                .Add(_unsubscribeButton, nameof(_unsubscribeButton.Click),
                     productItemViewModel.SubscribeProductButtonViewModel.OnButtonClicked)
                .Add(EqualityFlag.OneWay)
                .Add(() => _countLabel.Text == productItemViewModel.ItemsInCartCountPresentation)
                .Add(() => _hintLabel.AttributedText == productItemViewModel.NoMoreGoods)
                .Add(() => _priceSubTotal.Text == productItemViewModel.SubTotalPrice)
                .Add(() => _increaseButton.Selected == !productItemViewModel.CanAdd)
                .Add(() => _decreaseButton.Selected == !productItemViewModel.CanRemove)
                .Add(() =>
                       SetShadow(!productItemViewModel.InStock &&
                                 !productItemViewModel.ReceivingMethodNotSelected))
                .Add(() =>
                          ItemsInCartChanged(productItemViewModel.ItemsInCartCount,
                              productItemViewModel.IsChangeQtyVisible))
                .Add(() =>
                          OnItemsInCartCountChanged(productItemViewModel.ItemsInCartCount,
                              productItemViewModel.IsChangeQtyVisible))
                .Add(_actionClickableView, nameof(_actionClickableView.Click), () => productItemViewModel.AddToCart())
                .Add(_increaseButton, nameof(_increaseButton.Click), () => OnIncreaseButtonClicked(productItemViewModel))
                .Add(_decreaseButton, nameof(_decreaseButton.Click), () => OnDecreaseButtonClicked(productItemViewModel))
                .Add(_addingStateView, nameof(_addingStateView.Click),
                    () => showQtyDialogCommand.Trigger(productItemViewModel))
                .AddTo(disposable);

            // Resets the loyalty, end-date and cashback views before the sale check. These
            // overwrite the visibilities SetPrice chose, and later lines set some of them again,
            // so the last assignment decides each view's final state.
            _discountEndDate.Visibility = ViewStates.Gone;
            _discountByLoyaltyProgram.Visibility = ViewStates.Gone;
            _cashbackLayout.Visibility = ViewStates.Gone;

            if (productItemViewModel.IsSaleActive)
            {
                _discountEndDate.Visibility = ViewStates.Visible;

                // Loyalty-program discounts only: the discount, end-date and loyalty texts are set
                // here, and they are set again below whatever the discount type.
                if (productItemViewModel.Product.Discount?.IsLoyaltyProgramDiscount == true)
                {
                    _discountByLoyaltyProgram.Visibility = ViewStates.Visible;
                    _discountTextview.Text = productItemViewModel.DiscountValue;
                    _discountEndDate.Text = productItemViewModel.DiscountEndDate;
                    _discountByLoyaltyProgram.Text = productItemViewModel.ByLoyaltyProgramText;
                }
            }

            // The promo block is shown only when the product is in stock and SaleAndInStock is
            // true.
            _promoLayout.Visibility = (productItemViewModel.InStock && productItemViewModel.SaleAndInStock).ToVisibility();
            _discountByLoyaltyProgram.Text = productItemViewModel.ByLoyaltyProgramText;
            _discountTextview.Text = productItemViewModel.DiscountValue;
            _discountEndDate.Text = productItemViewModel.DiscountEndDate;

            // Each badge container is shown when its ProductBadge is in VisibleBadges, so any mix
            // of badges can appear at once.
            _discountLayout.Visibility = productItemViewModel
                .VisibleBadges
                .Contains(ProductBadge.Discounted)
                .ToVisibility();

            _cashbackLayout.Visibility = productItemViewModel
                .VisibleBadges
                .Contains(ProductBadge.Cashback)
                .ToVisibility();

            _delayedCashbackLayout.Visibility = productItemViewModel
                .VisibleBadges
                .Contains(ProductBadge.DelayedCashback)
                .ToVisibility();

            _stampsLayout.Visibility = productItemViewModel
                .VisibleBadges
                .Contains(ProductBadge.Stamps)
                .ToVisibility();

            _newProductLayout.Visibility = productItemViewModel
                .VisibleBadges
                .Contains(ProductBadge.New)
                .ToVisibility();

            _nPlusOneLayout.Visibility = productItemViewModel
                .VisibleBadges
                .Contains(ProductBadge.NPlusOne)
                .ToVisibility();

            // The small and big N+1 badge images get opposite visibilities from the same flag, so
            // only one of them shows.
            _nPlusOneSmallBadge.Visibility = productItemViewModel.IsNPlusOneBadgeSmall.ToVisibility();
            _nPlusOneBigBadge.Visibility = (!productItemViewModel.IsNPlusOneBadgeSmall).ToVisibility();

            // Both cashback labels show the same CashbackAmount; the Cashback and DelayedCashback
            // badges decide which container is visible.
            _cashbackTextView.Text = productItemViewModel.CashbackAmount;
            _delayedCashbackTextView.Text = productItemViewModel.CashbackAmount;
            _stampsTextView.Text = productItemViewModel.StampsAmount;
            _nPlusOneTextView.Text = productItemViewModel.NPlusOneText;
            _newProductTextView.Text = productItemViewModel.NewProductText;

            // Shown only when both flags are true. The text is set whenever the unit flag is true,
            // so it may be set while the label stays hidden.
            _weightGoodsBasketStep.Visibility = 
                (productItemViewModel.IsUnitTypeShownAtRecomendations && productItemViewModel.IsPriceAndActionsVisible).ToVisibility();
            
            if (productItemViewModel.IsUnitTypeShownAtRecomendations)
            {
                _weightGoodsBasketStep.Text = productItemViewModel.PerUnitAlias;
            }

            // Each time the command fires, the available-shops popup opens; the subscription ends
            // when the disposable is disposed.
            productItemViewModel
                .OpenAvailableShopsCommand
                .SafeSubscribe(OpenAvailableShopsPopup, disposable);
        }

        /// <summary>
        /// Store these before the view model raises OpenAvailableShopsCommand, because
        /// OpenAvailableShopsPopup shows the dialog on _fragmentManager.
        /// </summary>
        public void AddFragmentManagerAndLifecycleOwner(FragmentManager fragmentManager, ILifecycleOwner lifecycleOwner)
        {
            _fragmentManager = fragmentManager;
            _lifecycleOwner = lifecycleOwner;
        }

        /// <summary>
        /// Enabled by the binding when the product is out of stock and a receiving method is
        /// selected. Image and title drop to half opacity, while the bell is set to full opacity on
        /// both the view and its image (255 is the top of ImageAlpha's 0–255 range) so it never
        /// looks dimmed.
        /// </summary>
        private void SetShadow(bool enabled)
        {
            _productImage.Alpha = enabled ? 0.5f : 1f;
            _titleLabel.Alpha = enabled ? 0.5f : 1f;
            _bellButton.Alpha = 1f;
            _bellButton.ImageAlpha = 255;
        }

        /// <summary>
        /// Bound with the same arguments as ItemsInCartChanged. It only shows the hint for three
        /// seconds when the lock flag is true, so it reacts to every change in the count or the
        /// flag.
        /// </summary>
        private void OnItemsInCartCountChanged(double itemsInCartCount, bool viewModelActionLock)
        {
            if (viewModelActionLock)
            {
                _hintLabel.ShowFor(TimeSpan.FromSeconds(3));
            }
        }

        /// <summary>
        /// Resolves FragmentFactory from the container, creates the shops dialog, passes the
        /// parameter as its arguments bundle, and shows it with no tag.
        /// </summary>
        private void OpenAvailableShopsPopup(AvailableShopsPopupViewModel.Parameter parameter)
        {
            DialogFragment instance = DI.ResolverBecauseConstructorInjectionIsNotPossible
                .Resolve<FragmentFactory>()
                .Instantiate<AvailableShopsPopupFragment>();
            instance.Arguments = parameter.ToNavBundle();
            instance.Show(_fragmentManager, null);
        }

        /// <summary>
        /// The price turns black only when the flag is true; otherwise the color is left as an
        /// earlier bind set it.
        /// </summary>
        private void SetOutOfStock(bool isQtyControlsVisible)
        {
            if (isQtyControlsVisible)
            {
                _priceLabel.SetTextColor(Color.ParseColor("#000000"));
            }
        }

        /// <summary>
        /// Sets the price texts and sale-related visibilities. It then changes only the price
        /// label's vertical bias within _defaultStateView: 1 pins it to the bottom of its
        /// constrained range when a sale is active, and 0.5 centers it.
        /// </summary>
        private void SetPrice(ProductItemViewModel productItemViewModel)
        {
            _oldPriceLabel.Text = productItemViewModel.OldPrice;
            _priceLabel.Text = productItemViewModel.Price;
            _discountByLoyaltyProgram.Visibility = productItemViewModel.LoyaltySaleAndInStock.ToVisibility();
            _discountEndDate.Visibility = productItemViewModel.SaleAndInStock.ToVisibility();
            _oldPriceLabel.Visibility = productItemViewModel.SaleAndInStock.ToVisibility();
            _oldPriceCrossingLine.Visibility = productItemViewModel.SaleAndInStock.ToVisibility();

            // Clone copies the container's current constraints, so ApplyTo changes nothing else in
            // _defaultStateView.
            var set = new ConstraintSet();
            set.Clone(_defaultStateView);
            set.SetVerticalBias(
                _priceLabel.Id,
                productItemViewModel.IsSaleActive ? 1f : 0.5f
            );
            set.ApplyTo(_defaultStateView);
        }

        /// <summary>
        /// The count is a double so weight goods can hold fractions. For example, 0 shows the
        /// default "add" state, while 0.5 or 2 counts as having items and shows the quantity
        /// controls.
        /// </summary>
        private void ItemsInCartChanged(double count, bool viewModelActionLock)
        {
            bool hasItems = count > 0;

            _defaultStateView.SetVisibility(!hasItems);
            _addingStateView.SetVisibility(hasItems);
            // Shows the NoMoreGoods hint for three seconds whenever the view model reports the
            // lock.
            if (viewModelActionLock)
            {
                _hintLabel.ShowFor(TimeSpan.FromSeconds(3));
            }
        }

        /// <summary>
        /// When CanAdd is true, one item is added through the command and no hint appears. When it
        /// is false, the tap only shows the hint for three seconds.
        /// </summary>
        private void OnIncreaseButtonClicked(ProductItemViewModel vm)
        {
            if (vm.CanAdd)
            {
                vm.AddOneItemToCartCommand.Trigger();
                return;
            }

            _hintLabel.ShowFor(TimeSpan.FromSeconds(3));
        }

        /// <summary>
        /// When CanRemove is false the tap does nothing and shows no hint, unlike the increase
        /// button.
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
}
