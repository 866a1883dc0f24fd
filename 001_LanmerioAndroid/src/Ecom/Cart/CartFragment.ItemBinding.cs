/*
 * Binds the rows of the cart list: product rows, discount card rows, and the nested rows that list
 * a product's selected modifications. For a product row, it looks up the cached child views, sets
 * visibility and one-time text, then connects live bindings and click handlers through an
 * EBinding. That EBinding, the main layout's intercepted-click handler, the editor-action handler
 * and the tooltip subscription are all added to the row's CompositeDisposable, so they end
 * together when that disposable is disposed. The nested modifications list creates its adapter
 * only once per RecyclerView and afterwards only replaces its data source. A visibility switch
 * driven by the item's CommentState moves the comment area between a button, an input field and a
 * filled view.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Extensions;
using EBind;
using Google.Android.Material.TextField;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using VisibilitySwitch;

namespace Lanmerio.Android.Ecom.Cart
{
    internal sealed partial class CartFragment : BaseFragment<CartScreenViewModel>
    {
        /// <summary>
        /// Binds one cart product row. Every subscription and handler created here goes into the
        /// disposable passed in, so a recycled holder does not keep handlers from an item it showed
        /// earlier.
        /// </summary>
        private void OnBindItem(CachingViewHolder viewHolder, CartItemViewModel item, int position,
            CompositeDisposable disposable)
        {
            var root = viewHolder.FindCachedView<ConstraintLayout>(Resource.Id.cart_item_root);
            var swipeLayout = viewHolder.RequireCachedView<Com.Zerobranch.Layout.SwipeLayout>(Resource.Id.swipeLayout);
            var titleLayout = viewHolder.FindCachedView<FrameLayout>(Resource.Id.titleFrame);
            var favoriteButton = viewHolder.FindCachedView<ImageView>(Resource.Id.cart_item_favorites_button);
            var productImage = viewHolder.FindCachedView<ImageView>(Resource.Id.productImage);
            var title = viewHolder.FindCachedView<TextView>(Resource.Id.cart_item_title);
            var oldPrice = viewHolder.FindCachedView<TextView>(Resource.Id.cart_item_old_price);
            var oldPriceFill = viewHolder.FindCachedView<View>(Resource.Id.cart_item_old_price_fill);
            var price = viewHolder.FindCachedView<TextView>(Resource.Id.cart_item_price);
            var itemPrice = viewHolder.FindCachedView<TextView>(Resource.Id.cart_item_unit_price);
            var npluseOnePartBadge = viewHolder.FindCachedView<View>(Resource.Id.npluseOnePartBadgeLayout);
            var npluseOnePartAmount = viewHolder.FindCachedView<TextView>(Resource.Id.npluseOnePartAmount);
            var npUnitDiscount = viewHolder.FindCachedView<TextView>(Resource.Id.npUnitDiscount);
            var npUnitPriceFinal = viewHolder.FindCachedView<TextView>(Resource.Id.npUnitPriceFinal);
            var increaseButton = viewHolder.FindCachedView<ImageButton>(Resource.Id.cart_item_count_plus_button);
            var decreaseButton = viewHolder.FindCachedView<ImageButton>(Resource.Id.cart_item_count_minus_button);
            var itemCount = viewHolder.FindCachedView<TextView>(Resource.Id.cart_item_count);
            var productSelectedModifications = viewHolder.FindCachedView<RecyclerView>(Resource.Id.productModifications);
            var tooltip = viewHolder.FindCachedView<HighlightedTextView>(Resource.Id.cart_item_counter_info);
            var badgesLayout = viewHolder.RequireCachedView<LinearLayout>(Resource.Id.cart_item_badges_layout);
            var cashbackBadgeLayout = viewHolder.FindCachedView<View>(Resource.Id.cashbackBadgeLayout);
            var cashback = viewHolder.FindCachedView<TextView>(Resource.Id.cashbackAmount);
            var delayedCashbackBadgeLayout = viewHolder.FindCachedView<View>(Resource.Id.cashbackGoBadgeLayout);
            var delayedCashback = viewHolder.FindCachedView<TextView>(Resource.Id.cashbackGoAmount);
            var stampsBadgeLayout = viewHolder.FindCachedView<View>(Resource.Id.cashbackStampsBadgeLayout);
            var stampAmount = viewHolder.FindCachedView<TextView>(Resource.Id.cashbackStampsAmount);
            var nPlusOneLayout = viewHolder.FindCachedView<ConstraintLayout>(Resource.Id.nPlusOneLayout);
            var nPlusOneText = viewHolder.FindCachedView<TextView>(Resource.Id.nPlusOneText);
            var nPlusOneBadgeBig = viewHolder.FindCachedView<ImageView>(Resource.Id.cart_item_npo_badge_big);
            var nPlusOneBadgeSmall = viewHolder.FindCachedView<ImageView>(Resource.Id.cart_item_npo_badge_small);
            var newBadgeLayout = viewHolder.FindCachedView<View>(Resource.Id.newBadgeLayout);
            var newBadgeText = viewHolder.FindCachedView<TextView>(Resource.Id.newBadgeText);
            var btnCommentLayout = viewHolder.FindCachedView<View>(Resource.Id.btnCommentLayout);
            var commentButton = viewHolder.FindCachedView<View>(Resource.Id.commentButton);
            var checkboxImage = viewHolder.FindCachedView<ImageView>(Resource.Id.cart_item_checkbox_image);
            var checkboxTitle = viewHolder.FindCachedView<TextView>(Resource.Id.cart_item_checkbox);
            var commentLayout = viewHolder.FindCachedView<TextInputLayout>(Resource.Id.commentLayout);
            var commentInput = viewHolder.FindCachedView<TextInputEditText>(Resource.Id.commentInput);
            var commentInputFilled = viewHolder.FindCachedView<View>(Resource.Id.commentFilledLayout);
            var actionView = viewHolder.FindCachedView(Resource.Id.actionView);

            // View holders are reused, so a tooltip still showing for the item this holder
            // displayed before is hidden at once, before the new item is bound.
            tooltip.DismissImmediate();

            // Each comment state maps to exactly one view, and the switch starts from the item's
            // current CommentState. The SwitchState binding further down keeps it in step when the
            // state changes.
            var viewSwitch = new VisibilitySwitch<CartItemViewModel.CommentVisualState>(item.CommentState)
            {
                { CartItemViewModel.CommentVisualState.None, commentButton },
                { CartItemViewModel.CommentVisualState.Input, commentLayout },
                { CartItemViewModel.CommentVisualState.Filled, commentInputFilled },
            };

            // The nested list is filled only when the item has modifications. With zero
            // modifications the adapter is left alone and the list is hidden further down.
            var showSelectedModification = item.ProductSelectedModifications.Count > 0;
            if (showSelectedModification)
            {
                // A recycled holder may already have an adapter attached, so it is reused when
                // present. For example, the second bind of an item with 2 modifications only swaps
                // the data source and shows 2 rows through OnBindModification.
                var modificationsAdapter =
                    productSelectedModifications.GetAdapter() as ObservableRecyclerAdapter<SelectedModification,
                        CachingViewHolder>;

                if (modificationsAdapter is null)
                {
                    modificationsAdapter =
                        new ObservableRecyclerAdapter<SelectedModification, CachingViewHolder>
                        {
                            CellLayoutId = Resource.Layout.item_product_card_cart_modification,
                            BindViewHolderDelegate = OnBindModification
                        };
                    // The layout manager and adapter are set only together with a newly created
                    // adapter. Later binds skip this because GetAdapter then returns that adapter.
                    productSelectedModifications.SetLayoutManager(new LinearLayoutManager(Activity));
                    productSelectedModifications.SetAdapter(modificationsAdapter);
                }

                modificationsAdapter.DataSource = item.ProductSelectedModifications;
            }

            productSelectedModifications.Visibility = showSelectedModification.BoolToVisible();
            // The old price and its fill view share the sale flag, so they show or hide together.
            oldPrice.Visibility = oldPriceFill.Visibility = item.IsSaleActive.BoolToVisible();
            npluseOnePartBadge.Visibility = item.VisibleBadges.Contains(ProductBadge.NpoPart).ToVisibility();
            // The regular cashback badge needs both the Cashback badge and a non-delayed cashback.
            // A delayed cashback is shown by its own badge, controlled by a separate flag. Both
            // badges show the same CashbackAmount text.
            cashbackBadgeLayout.Visibility =
                (item.VisibleBadges.Contains(ProductBadge.Cashback) && !item.IsDelayedCashback).ToVisibility();
            delayedCashbackBadgeLayout.Visibility = item.IsDelayedCashbackBadgeVisible.ToVisibility();
            stampsBadgeLayout.Visibility = item.VisibleBadges.Contains(ProductBadge.Stamps).ToVisibility();
            // With no visible badges, the whole badge container is Gone and takes no space.
            badgesLayout.Visibility = item.VisibleBadges.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
            nPlusOneLayout.Visibility = item.VisibleBadges.Contains(ProductBadge.Npo).ToVisibility();
            // Exactly one of the small and big N+1 badge images is visible, chosen by
            // IsNPlusOneBadgeSmall.
            nPlusOneBadgeSmall.Visibility = item.IsNPlusOneBadgeSmall.ToVisibility();
            nPlusOneBadgeBig.Visibility = (!item.IsNPlusOneBadgeSmall).ToVisibility();
            badgesLayout.Visibility = item.VisibleBadges.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
            btnCommentLayout.Visibility = item.IsCommentAvailable.BoolToVisible();
            newBadgeLayout.Visibility = item.VisibleBadges.Contains(ProductBadge.New).ToVisibility();
            npUnitDiscount.Visibility = item.IsSaleActive.BoolToVisible();
            // Discount can be null, so the loyalty flag here is a nullable bool passed to
            // BoolToVisible.
            npUnitPriceFinal.Visibility = (item.ProductOffer.Discount?.IsLoyaltyProgramDiscount).BoolToVisible();

            // Everything from here to the EBinding is assigned once per bind and does not follow
            // later changes on the item until the row is bound again.
            productImage.FromUrl(item.ImageUrl, false);
            title.Text = item.Title;
            itemPrice.Text = item.ItemPrice;
            npluseOnePartAmount.Text = item.DiscountPercentage;
            npUnitDiscount.Text = item.DiscountEndDate;
            npUnitPriceFinal.Text = item.ByLoyaltyProgramText;
            cashback.Text = item.CashbackAmount;
            delayedCashback.Text = item.CashbackAmount;
            stampAmount.Text = item.StampsAmount;
            nPlusOneText.Text = item.NPlusOneText;
            checkboxTitle.Text = item.CheckboxTitle;
            // SetFilters replaces the input's whole filter array, so repeated binds leave only the
            // shared length filter in place.
            commentInput.SetFilters(new IInputFilter[] { _lengthFilter });
            newBadgeText.Text = item.NewProductText;
            // The end icon on the comment field saves the comment. The listener set on each bind
            // replaces the one from the previous bind.
            commentLayout.SetEndIconOnClickListener(
                new ViewOnClickListener(_ => item.SaveComment()));

            // In this EBinding, entries written as equality lambdas bind a view property to an
            // item property. The TwoWay flag covers the comment text binding, and OneWay applies
            // to the entries after it. Action lambdas re-run when the item values they read
            // change. Each { view, Click, action } entry routes a click to the view model or the
            // item. The whole binding is disposed with the row.
            new EBinding
            {
                () => favoriteButton.SetBackgroundResource(item.FavoritesButtonViewModel.ProductInFavorites
                    ? Resource.Drawable.heart_fill
                    : Resource.Drawable.favorites),
                { favoriteButton, nameof(View.Click), item.FavoritesButtonViewModel.OnHeartClicked },
                EqualityFlag.TwoWay,
                () => commentInput.Text == item.CommentInput,
                EqualityFlag.OneWay,
                () => viewSwitch.SwitchState(item.CommentState),
                () => price.Text == item.TotalPrice,
                () => oldPrice.Text == item.OldPrice,
                () => itemCount.Text == item.Qty,
                () => increaseButton.Enabled == item.IncreaseEnabled,
                () => decreaseButton.Enabled == item.DecreaseEnabled,
                () => commentInput.SetText(item.Comment, TextView.BufferType.Editable),
                { root, nameof(View.Click), () => ViewModel.OnItemClick(item) },
                { itemCount, nameof(View.Click), () => ViewModel.OnQtyLabelTap(item) },
                { increaseButton, nameof(View.Click), () => ViewModel.OnItemIncreaseCommand.Trigger(item) },
                { decreaseButton, nameof(View.Click), () => ViewModel.OnItemDecreaseCommand.Trigger(item) },
                { titleLayout, nameof(View.Click), () => ViewModel.OnItemClick(item) },
                { actionView, nameof(View.Click), () => ViewModel.OpenDeleteItemDialogCommand.Trigger(item) },
                { checkboxImage, nameof(View.Click), () => item.OnCheckboxClicked() },
            }.AddTo(disposable);

            // Each bound row registers its own handler on the main layout's intercepted clicks. If
            // this row's comment field has focus and the touch falls outside the row's visible
            // rectangle on screen, unsaved comment edits are discarded and the keyboard is hidden.
            // For example, a tap at raw y 900 while the row covers y 200–400 resets the comment.
            // The handler is removed when the disposable is disposed.
            _mainLayout.ClickIntercepted += new DisposableDelegate<Action<MotionEvent>>(
                ev =>
                {
                    if (commentInput.HasFocus && !root.ScreenVisibleRect().Contains((int)ev.RawX, (int)ev.RawY))
                    {
                        item.ResetCommentChanges();
                        commentInput.ForceUnfocusKeyboard();
                    }
                },
                handler => _mainLayout.ClickIntercepted -= handler).AddTo(disposable);

            // The keyboard's editor action saves the comment, just as the end icon does.
            commentInput.EditorAction += new DisposableDelegate<EventHandler<TextView.EditorActionEventArgs>>(
                (_, _) => item.SaveComment(),
                handler => commentInput.EditorAction -= handler).AddTo(disposable);

            // Each emission from the item's tooltip command is passed to ShowOrHideAuto, and the
            // subscription ends with the row's disposable.
            item.ShowToolTipCommand.SafeSubscribe(tooltip.ShowOrHideAuto, disposable);
        }

        /// <summary>
        /// Binds a discount card row with two texts only. No handlers are created, so the
        /// disposables are not used.
        /// </summary>
        private void OnBindItem(CachingViewHolder vh, DiscountItemViewModel viewModel, int pos,
            CompositeDisposable disposables)
        {
            var amountView = vh.FindCachedView<TextView>(Resource.Id.cart_item_discount_card_amount);
            var titleView = vh.FindCachedView<TextView>(Resource.Id.cart_item_discount_card_title);
            titleView.Text = viewModel.Title;
            amountView.Text = viewModel.Amount;
        }

        /// <summary>
        /// Binds one selected-modification row in the nested list. For a modification named "Size"
        /// whose value description is "M", the row shows "Size: " and "M".
        /// </summary>
        private void OnBindModification(CachingViewHolder vh, SelectedModification selectedModification,
            int pos, CompositeDisposable disposable)
        {
            var modificationNameView = vh.FindCachedView<TextView>(Resource.Id.modNameView);
            var modificationValueView = vh.FindCachedView<TextView>(Resource.Id.modValueView);
            modificationNameView.Text = selectedModification.Name + ": ";
            // A missing Value gives an empty value text instead of leaving the old text from a
            // recycled holder.
            modificationValueView.Text = selectedModification.Value?.Description ?? string.Empty;
        }
    }
}
