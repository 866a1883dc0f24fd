/*
 * Renders one product card in a catalog list and connects it to its product view model. The
 * constructor looks up each child view once. BindData runs on every reuse of the holder: it sets
 * text and visibility directly, then creates EBind bindings and click handlers that live until the
 * caller disposes the CompositeDisposable it passed in. Stock flags decide which of the default
 * price block, the cart quantity block and the out-of-stock block shows, and SetPrice and
 * SetOutOfStock adjust price layout and colors. The available-shops popup needs AddFragmentManager
 * to have been called first, and the static ShowQtyInputDialog edits the cart quantity while the
 * view model normalises each keystroke.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.ConstraintLayout.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Ecom.Product;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Extensions;
using DryIoc;
using EBind;
using Google.Android.Material.TextField;
using Lanmerio.Android.Catalog;
using AndroidX.Core.Content;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.Products.ViewModels;
using View = Android.Views.View;

namespace Lanmerio.Android.Catalog
{
    internal sealed class ProductItemViewHolder : CachingViewHolder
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
        ConstraintLayout _outOfStockStateView;
        private readonly TextView _oldPriceLabel;
        private readonly View _oldPriceCrossingLine;
        private readonly TextView _priceLabel;
        private readonly View _actionClickableView;
        private readonly View _addingStateView;
        private readonly AppCompatImageButton _increaseButton;
        private readonly TextView _countLabel;
        LinearLayout _promoLayout;
        private readonly AppCompatImageButton _decreaseButton;
        private readonly TextView _outOfStockLabel;
        TextView _availableInShopLabel;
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
        /// Stays null until AddFragmentManager is called; OpenAvailableShopsPopup shows its dialog
        /// through it.
        /// </summary>
        private FragmentManager _fragmentManager;
        private readonly HighlightedTextView _hintLabel;
        private readonly ImageView _subscribeButton;
        /// <summary>
        /// Used by the Xamarin runtime to wrap an existing Java object. It skips the view lookups,
        /// so every field stays null on this path.
        /// </summary>
        public ProductItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Resolves every child view once so BindData can reuse the references on each rebind. The
        /// weight step label, discount and badge views are all written by BindData without null
        /// checks, so the layout must contain them.
        /// </summary>
        public ProductItemViewHolder(View itemView) : base(itemView)
        {
            _favoriteButton = itemView.FindViewById<ImageView>(Resource.Id.favoriteButton)!;
            _subscribeButton = itemView.FindViewById<ImageView>(Resource.Id.subscribe_button)!;
            _productImage = itemView.FindViewById<ImageView>(Resource.Id.product_image)!;
            _ratingLayout = itemView.FindViewById<LinearLayout>(Resource.Id.rating_layout)!;
            _starImageView = itemView.FindViewById<ImageView>(Resource.Id.star)!;
            _ratingTextView = itemView.FindViewById<TextView>(Resource.Id.rating_textview)!;
            _cloudImageView = itemView.FindViewById<ImageView>(Resource.Id.cloud_image);
            _reviewCountTextView = itemView.FindViewById<TextView>(Resource.Id.reviews_count_textview)!;
            _hintLabel = itemView.RequireView<HighlightedTextView>(Resource.Id.hint_label);
            _priceSubTotal = itemView.RequireView<TextView>(Resource.Id.price_sub_total);
            _titleLabel = itemView.RequireView<TextView>(Resource.Id.title_text);
            _promoLayout = itemView.RequireView<LinearLayout>(Resource.Id.promo_layout);
            _defaultStateView = itemView.RequireView<ConstraintLayout>(Resource.Id.defaultStateView);
            _oldPriceLabel = itemView.RequireView<TextView>(Resource.Id.old_price_label);
            _oldPriceCrossingLine = itemView.RequireView<View>(Resource.Id.old_price_crossing_line);
            _priceLabel = itemView.RequireView<TextView>(Resource.Id.price_label);
            _actionClickableView = itemView.RequireView<View>(Resource.Id.action_clickable_view);
            _addingStateView = itemView.RequireView<View>(Resource.Id.adding_state_view);
            _increaseButton = itemView.RequireView<AppCompatImageButton>(Resource.Id.increaseButton);
            _countLabel = itemView.RequireView<TextView>(Resource.Id.count_label);
            _decreaseButton = itemView.RequireView<AppCompatImageButton>(Resource.Id.decreaseButton);
            _outOfStockStateView = itemView.RequireView<ConstraintLayout>(Resource.Id.out_of_stock_state);
            _outOfStockLabel = itemView.RequireView<TextView>(Resource.Id.out_of_stock_label);
            _availableInShopLabel = itemView.RequireView<TextView>(Resource.Id.available_in_shop_label);
            _weightGoodsBasketStep = itemView.RequireView<TextView>(Resource.Id.weight_goods_basket_step);
            _discountLayout = itemView.RequireView<ConstraintLayout>(Resource.Id.discount_layout);
            _discountTextview = itemView.RequireView<TextView>(Resource.Id.discount_textview);
            _discountEndDate = itemView.RequireView<TextView>(Resource.Id.discount_end_date);
            _discountByLoyaltyProgram = itemView.RequireView<TextView>(Resource.Id.discount_by_loyalty_program);
            _cashbackLayout = itemView.RequireView<ConstraintLayout>(Resource.Id.cashback_badge);
            _cashbackTextView = itemView.RequireView<TextView>(Resource.Id.cashback_textview);
            _delayedCashbackLayout = itemView.FindViewById<View>(Resource.Id.delayed_cashback_layout);
            _delayedCashbackTextView = itemView.FindViewById<TextView>(Resource.Id.delayed_cashback_text);
            _nPlusOneLayout = itemView.FindViewById<ConstraintLayout>(Resource.Id.n_plus_one_layout);
            _nPlusOneTextView = itemView.FindViewById<TextView>(Resource.Id.n_plus_one_text);
            _nPlusOneBigBadge = itemView.FindViewById<ImageView>(Resource.Id.n_plus_one_big_badge);
            _nPlusOneSmallBadge = itemView.FindViewById<ImageView>(Resource.Id.n_plus_one_small_badge);
            _stampsLayout = itemView.FindViewById<ConstraintLayout>(Resource.Id.stamps_layout);
            _stampsTextView = itemView.FindViewById<TextView>(Resource.Id.stamps_text);
            _newProductLayout = itemView.RequireView<ConstraintLayout>(Resource.Id.new_product_layout);
            _newProductTextView = itemView.RequireView<TextView>(Resource.Id.new_product_text);
            _priceView = itemView.FindViewById(Resource.Id.price_view);
            _addingBlockView = itemView.FindViewById(Resource.Id.adding_block);
            _hintLabel = itemView.RequireView<HighlightedTextView>(Resource.Id.hint_label);
            // The hint starts hidden, so a new card shows no quantity hint until an action
            // triggers it.
            _hintLabel.DismissImmediate();
        }

        /// <summary>
        /// Fills the card for one product and attaches bindings to disposable. The caller must
        /// dispose it before binding the same holder to another product, or the old product's
        /// bindings and click handlers stay attached to these views.
        /// </summary>
        public void BindData(IYandexMetricaScreenViewModel screenViewModel, ProductItemViewModel productItemViewModel, CompositeDisposable disposable, UICommand<ProductItemViewModel> showQtyDialogCommand)
        {
            // Runs on every bind, including rebinds of a recycled holder.
            productItemViewModel.ProductWasViewed(screenViewModel);

            // A reused holder may still be showing the hint from its previous product, so it is
            // hidden before the new data is applied.
            _hintLabel.DismissImmediate();

            _productImage.FromUrlAnimated(productItemViewModel.ImageUrl);

            _ratingLayout.Visibility = productItemViewModel.HasRating.ToVisibility();
            _ratingTextView.Text = productItemViewModel.Rating;
            _reviewCountTextView.Text = productItemViewModel.ReviewsCount;

            // The quantity block shows when the item is in stock or no receiving method is chosen
            // yet. The ItemsInCartChanged binding below also sets the default and adding views,
            // based on the cart count.
            _addingStateView.Visibility = _addingBlockView.Visibility = (productItemViewModel.InStock || productItemViewModel.ReceivingMethodNotSelected).BoolToVisible();
            _defaultStateView.Visibility  = (productItemViewModel.InStock || productItemViewModel.ReceivingMethodNotSelected).BoolToVisible();
            // Example: InStock false and ReceivingMethodNotSelected false shows the out-of-stock
            // block. If either flag is true, the block is Invisible, which keeps its layout space,
            // unlike Gone.
            _outOfStockStateView.Visibility = _outOfStockLabel.Visibility = (!productItemViewModel.InStock && !productItemViewModel.ReceivingMethodNotSelected) ? ViewStates.Visible : ViewStates.Invisible;
            _availableInShopLabel.Visibility = productItemViewModel.InStockOtherShops.BoolToVisible();
            // The add-to-cart tap area is hidden when the product is stocked in other shops, so
            // that case offers the available-shops label as the action instead.
            _actionClickableView.Visibility = (!productItemViewModel.InStockOtherShops).BoolToVisible();
            _outOfStockLabel.Text = productItemViewModel.OutOfStockText;

            _titleLabel.Text = productItemViewModel.Name;
            SetPrice(productItemViewModel);
            // InStock is passed as the qty-controls flag, so SetOutOfStock takes its out-of-stock
            // branch only when the item is missing and a receiving method is chosen.
            SetOutOfStock(productItemViewModel.AvailableInShopText, productItemViewModel.InStockOtherShops, productItemViewModel.ReceivingMethodNotSelected, productItemViewModel.InStock);

            // Bound only when the layout has a favorite button. The heart drawable follows
            // ProductInFavorites, and taps go to OnHeartClicked.
            if (_favoriteButton is not null)
            {
                new EBinding
                {
                    () => _favoriteButton.SetBackgroundResource(productItemViewModel.FavoritesButtonViewModel.ProductInFavorites ? Resource.Drawable.ic_favorites_filled_red : Resource.Drawable.ic_favorites),
                    { _favoriteButton, "Click", productItemViewModel.FavoritesButtonViewModel.OnHeartClicked },
                }.AddTo(disposable);
            }

            // Reassigned on every bind so the wait-list popup anchors to this holder's subscribe
            // button.
            productItemViewModel.SubscribeProductButtonViewModel.ShowPopup = () => WaitListButtonPopup.Show(_subscribeButton, true);

            // A lambda of the form view property == model property is a one-way binding from the
            // view model. A lambda that calls a method reruns it when the values it reads change.
            // A brace triple links a view event to an action. All of them are released when the
            // caller disposes the disposable.
            new EBinding
            {
                () => _subscribeButton.Visibility == (productItemViewModel.SubscribeProductButtonViewModel.ProductInWaitList || !productItemViewModel.InStock).BoolToVisible(),
                () => _subscribeButton.SetBackgroundResource(productItemViewModel.SubscribeProductButtonViewModel.ProductInWaitList ? Resource.Drawable.ic_subscribed : Resource.Drawable.ic_subscribe),
                { _subscribeButton, "Click", productItemViewModel.SubscribeProductButtonViewModel.OnButtonClicked },

                EqualityFlag.Off, // forced update for "not able to collect" case

                () => _countLabel.Text == productItemViewModel.ItemsInCartCountPresentation,
                () => _hintLabel.AttributedText == productItemViewModel.NoMoreGoods,
                () => _priceSubTotal.Text == productItemViewModel.SubTotalPrice,

                () => _increaseButton.Selected == !productItemViewModel.CanAdd,
                () => _decreaseButton.Selected == !productItemViewModel.CanRemove,

                () => SetShadow(!productItemViewModel.InStock && !productItemViewModel.ReceivingMethodNotSelected),

                () => ItemsInCartChanged(productItemViewModel.ItemsInCartCount, productItemViewModel.IsChangeQtyVisible),

                () => OnItemsInCartCountChanged(productItemViewModel.ItemsInCartCount, productItemViewModel.IsChangeQtyVisible),

                { _availableInShopLabel, "Click", () => productItemViewModel.OpenAvailableShopsCommand.Trigger(new AvailableShopsPopupViewModel.Parameter(productItemViewModel)) },

                { _actionClickableView, "Click", productItemViewModel.AddToCart },

                { _increaseButton, "Click", () => OnIncreaseButtonClicked(productItemViewModel) },

                { _decreaseButton, "Click", () => OnDecreaseButtonClicked(productItemViewModel) },

                { _addingStateView, "Click", () => showQtyDialogCommand.Trigger(productItemViewModel) },
            }.AddTo(disposable);

            // Promo details need both InStock and SaleAndInStock, so a sale on an item with no
            // local stock shows no promo block.
            _promoLayout.Visibility = (productItemViewModel.InStock && productItemViewModel.SaleAndInStock).ToVisibility();
            _discountByLoyaltyProgram.Text = productItemViewModel.ByLoyaltyProgramText;
            _discountTextview.Text = productItemViewModel.DiscountValue;
            _discountEndDate.Text = productItemViewModel.DiscountEndDate;

            // Each badge layout shows only if VisibleBadges contains its badge, so several badges
            // can be visible at once.
            _discountLayout.Visibility = productItemViewModel.VisibleBadges.Contains(ProductBadge.Sale).ToVisibility();

            _cashbackLayout.Visibility = productItemViewModel.VisibleBadges.Contains(ProductBadge.Cashback).ToVisibility();

            _delayedCashbackLayout.Visibility = productItemViewModel.VisibleBadges.Contains(ProductBadge.DelayedCashback).ToVisibility();

            _stampsLayout.Visibility = productItemViewModel.VisibleBadges.Contains(ProductBadge.Stamps).ToVisibility();

            _newProductLayout.Visibility = productItemViewModel.VisibleBadges.Contains(ProductBadge.NewProduct).ToVisibility();

            _nPlusOneLayout.Visibility = productItemViewModel.VisibleBadges.Contains(ProductBadge.NPlusOne).ToVisibility();

            // The small and big badges receive opposite flags, so one of the two shows while the
            // other is hidden.
            _nPlusOneSmallBadge.Visibility = productItemViewModel.IsNPlusOneBadgeSmall.ToVisibility();

            _nPlusOneBigBadge.Visibility = (!productItemViewModel.IsNPlusOneBadgeSmall).ToVisibility();

            _cashbackTextView.Text = productItemViewModel.CashbackAmount;

            // Both cashback labels show the same CashbackAmount; only the badge chosen in
            // VisibleBadges decides which one appears.
            _delayedCashbackTextView.Text = productItemViewModel.CashbackAmount;

            _stampsTextView.Text = productItemViewModel.StampsAmount;

            _nPlusOneTextView.Text = productItemViewModel.NPlusOneText;

            _newProductTextView.Text = productItemViewModel.NewProductText;

            //weight goods basket step
            _weightGoodsBasketStep.Visibility = productItemViewModel.IsUnitTypeShownAtRecomendations.ToVisibility();
            // The text is written only when the step is shown. A hidden label keeps the previous
            // product's text, which is never visible.
            if (productItemViewModel.IsUnitTypeShownAtRecomendations)
            {
                _weightGoodsBasketStep.Text = productItemViewModel.PerUnitAlias;
            }

            // Ties the popup subscription to the same disposable, so it ends together with this
            // bind's bindings.
            productItemViewModel.OpenAvailableShopsCommand.SafeSubscribe(OpenAvailableShopsPopup, disposable);

        }

        /// <summary>
        /// Must be called before any available-shops tap is handled, because
        /// OpenAvailableShopsPopup shows its fragment through this manager.
        /// </summary>
        public void AddFragmentManager(FragmentManager fragmentManager)
        {
            _fragmentManager = fragmentManager;
        }
        /// <summary>
        /// Fades only the image and title, to half opacity; 1.0 restores them when a recycled
        /// holder gets an in-stock product.
        /// </summary>
        private void SetShadow(bool enabled)
        {
            _productImage.Alpha = enabled ? 0.5f : 1.0f;
            _titleLabel.Alpha = enabled ? 0.5f : 1.0f;
        }

        /// <summary>
        /// Shows the quantity hint for three seconds whenever the view model's lock flag is set.
        /// </summary>
        void OnItemsInCartCountChanged(double itemsInCartCount, bool viewModelActionLock)
        {
            if (viewModelActionLock) _hintLabel.ShowFor(TimeSpan.FromSeconds(3), 250, 0);
        }

        /// <summary>
        /// Resolves a FragmentFactory from the container, builds the popup with the parameter
        /// packed as navigation arguments, and shows it on the manager from AddFragmentManager.
        /// </summary>
        void OpenAvailableShopsPopup(AvailableShopsPopupViewModel.Parameter parameter)
        {
            var childFragment = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<FragmentFactory>()
                .Instantiate<AvailableShopsPopupFragment>();
            childFragment.Arguments = parameter.ToNavBundle();
            childFragment.Show(_fragmentManager,null);
        }

        /// <summary>
        /// The out-of-stock branch runs only when the item is not in stock and a receiving method
        /// is chosen. Example: in stock elsewhere with a method chosen gives the shop text, a
        /// grey-toned price and an 11dip normal label. Any other case gives a black price and a
        /// 14dip bold label, resetting a recycled holder.
        /// </summary>
        private void SetOutOfStock(string availableInShopText, bool isAvailableInShops, bool receivingMethodNotSelected, bool isQtyControlsVisible)
        {
            if (!isQtyControlsVisible && !receivingMethodNotSelected)
            {
                if (isAvailableInShops)
                {
                    _availableInShopLabel.Text = availableInShopText;
                    // Colors the text from offset 6 through its last character, for example
                    // characters 6 to 19 of a 20-character string. The text must be at least 6
                    // characters long.
                    _availableInShopLabel.ChangeColorOfPartTextView(availableInShopText, 6, availableInShopText.Length, Resource.Color.available_in_shop_text);
                }

                _priceLabel.SetTextColor(global::Android.Content.Res.ColorStateList.ValueOf(new global::Android.Graphics.Color(ContextCompat.GetColor(_outOfStockLabel.Context, Resource.Color.price_out_of_stock))));
                _outOfStockLabel.SetTextSize(global::Android.Util.ComplexUnitType.Dip, 11);
                _outOfStockLabel.SetTypeface(null, TypefaceStyle.Normal);
            }
            else
            {
                _priceLabel.SetTextColor(global::Android.Content.Res.ColorStateList.ValueOf(new global::Android.Graphics.Color(ContextCompat.GetColor(_outOfStockLabel.Context, Resource.Color.black))));
                _outOfStockLabel.SetTextSize(global::Android.Util.ComplexUnitType.Dip, 14);
                _outOfStockLabel.SetTypeface(null, TypefaceStyle.Bold);
            }
        }

        /// <summary>
        /// Shows the old price, crossing line and end date only for SaleAndInStock, then hides
        /// loyalty and end-date details when no receiving method is chosen.
        /// </summary>
        private void SetPrice(ProductItemViewModel productItemViewModel)
        {
            _oldPriceLabel.Text = productItemViewModel.OldPrice;
            _priceLabel.Text = productItemViewModel.Price;

            _discountByLoyaltyProgram.Visibility = productItemViewModel.LoyaltySaleAndInStock.ToVisibility();
            _discountEndDate.Visibility = productItemViewModel.SaleAndInStock.ToVisibility();
            _oldPriceLabel.Visibility = productItemViewModel.SaleAndInStock.ToVisibility();
            _oldPriceCrossingLine.Visibility = productItemViewModel.SaleAndInStock.ToVisibility();

            if (productItemViewModel.ReceivingMethodNotSelected)
            {
                _discountEndDate.Visibility = ViewStates.Gone;
                _discountByLoyaltyProgram.Visibility = ViewStates.Gone;

                // Example: a PriceFrom value with 3 shops hides the old price. With 2 shops, or
                // with no PriceFrom, it keeps the SaleAndInStock visibility set above.
                if ((productItemViewModel.Product.Stock?.PriceFrom.HasValue ?? false) && (productItemViewModel.Product.Stock?.Shops?.Count ?? 0) > 2)
                {
                    _oldPriceLabel.Visibility = ViewStates.Gone;
                }
            }

            // Copies the current constraints of the default block, changes only the price label's
            // vertical bias, and writes them back. A bias of 1.0 pins the price to the bottom when
            // a sale is active, and 0.5 centres it. Both cases are set explicitly because holders
            // are reused.
            var constraintSet = new ConstraintSet();
            constraintSet.Clone(_defaultStateView);
            constraintSet.SetVerticalBias(_priceLabel.Id, productItemViewModel.IsSaleActive ? 1.0f : 0.5f);
            constraintSet.ApplyTo(_defaultStateView);
        }

        /// <summary>
        /// Any positive count counts as in the cart, including fractional weight amounts such as
        /// 0.5. The adding block replaces the default block, and a count of 0 shows the default
        /// block again.
        /// </summary>
        void ItemsInCartChanged(double count, bool viewModelActionLock)
        {
            var productIsInCart = count > 0;

            _defaultStateView.SetVisibility(!productIsInCart);
            _addingStateView.SetVisibility(productIsInCart);

            if (viewModelActionLock) _hintLabel.ShowFor(TimeSpan.FromSeconds(3), 250, 0);
        }

        /// <summary>
        /// When the limit is reached, the tap shows the hint instead of triggering the command. The
        /// button's Selected state is bound to !CanAdd, so it already looks disabled.
        /// </summary>
        void OnIncreaseButtonClicked(ProductItemViewModel vm)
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
        /// A tap when CanRemove is false does nothing and gives no feedback.
        /// </summary>
        void OnDecreaseButtonClicked(ProductItemViewModel vm)
        {
            if (vm.CanRemove)
                vm.RemoveOneItemFromCartCommand.Trigger();
        }

        void OnRatingClicked(ProductItemViewModel vm)
        {
        }

        /// <summary>
        /// Inflates a one-field dialog prefilled with the current cart quantity. Each edit is
        /// normalised by the view model, and the done button hands the result to
        /// OnChangeQtyDoneButtonClick.
        /// </summary>
        public static void ShowQtyInputDialog(ProductItemViewModel vm, LayoutInflater layoutInflater, Context ontext)
        {
            var content = layoutInflater.Inflate(Resource.Layout.dialog_qty_input, null) ??
                          throw new InvalidOperationException($"can't inflate resource {Resource.Layout.dialog_qty_input}");
            var input = content.RequireView<TextInputEditText>(Resource.Id.qty_input);
            // ManualInputQty and the field get the same string, so the handler's equality check
            // treats this starting text as already normalised.
            input.Text = vm.ManualInputQty =vm.ItemsInCartCountPresentation;
            input.TextChanged += Input_TextChanged;

            // Detaches the text handler when the dialog is dismissed or cancelled, so the closure
            // over input and vm is not kept on the field.
            var listener = new DialogInterfaceOnDismissListener(() => { input.TextChanged -= Input_TextChanged; });

            var alertDialog = new AndroidX.AppCompat.App.AlertDialog.Builder(ontext)
                .SetTitle(vm.QtyDialogTitle)
                .SetMessage(vm.Name)
                .SetPositiveButton(vm.QtyDialogDone, async delegate { await vm.OnChangeQtyDoneButtonClick(vm); })
                .SetNegativeButton(vm.QtyDialogClose, (a, b) => { })
                .SetView(content)
                .SetOnDismissListener(listener)
                .SetOnCancelListener(listener)
                .Create()!;
            alertDialog.SetCanceledOnTouchOutside(true);
            // StateVisible opens the soft keyboard as the dialog appears, and the focus request
            // below puts typing into the field.
            alertDialog.Window!.SetSoftInputMode(SoftInput.StateVisible);
            alertDialog.Show();

            input.RequestFocus();

            // Passes raw text to OnQtyEnteredManually, then writes back ManualInputQty. Setting
            // input.Text raises TextChanged again, and that nested call returns at the equality
            // check, so the loop stops after one round.
            void Input_TextChanged(object? sender, TextChangedEventArgs e)
            {

                if (input.Text == vm.ManualInputQty)
                    return;

                vm.OnQtyEnteredManually(vm, input.Text);
                input.Text = vm.ManualInputQty;

                // Replacing the text moves the cursor, so it is put back at the end for the next
                // keystroke.
                input.SetSelection(input.Text.Length);
            }
        }
    }
}
