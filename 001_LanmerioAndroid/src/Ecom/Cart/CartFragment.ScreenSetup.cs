/*
 * Handles the cart screen's view details: the checkout button tint, bottom navigation visibility,
 * the window's soft-input mode, the quantity entry dialog and the wiring of three item lists to
 * adapters. The soft-input mode is saved into _softInputMode and forced to AdjustNothing on resume
 * or when the fragment is unhidden while started. It is put back on pause or hide, so setup has to
 * run before restore for the earlier mode to return. The quantity dialog copies typed text into
 * the item's ManualInputQty and passes the item to the screen view model when Done is pressed.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using AsyncAwaitBestPractices;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Plugin.Media;
using Color = Android.Graphics.Color;
using Object = Java.Lang.Object;

namespace Lanmerio.Android.Ecom.Cart;

internal sealed partial class CartFragment : BaseFragment<CartScreenViewModel> {
    /// <summary>
    /// Exits if the button is not there yet; otherwise the tint follows the flags in priority
    /// order: orderEnabled gives white whatever the weight says, so (true, false) is white, (false,
    /// true) is orange-red and (false, false) is gray.
    /// </summary>
    private void SetCheckoutButtonColor(bool isWeightValid, bool orderEnabled) {
        if (_goToCheckoutButton == null) {
            return;
        }

        int colorId;

        if (orderEnabled) {
            colorId = Resource.Color.white;
        } else if (isWeightValid) {
            colorId = Resource.Color.main_button_dark_bg_orange_red;
        } else {
            colorId = Resource.Color.main_button_gray;
        }

#pragma warning disable CA1416
        // Дизейблим кнопку тут же, чтобы вьюха дополнительно заблокировала клик по ней
        _goToCheckoutButton.Enabled = orderEnabled;
        // ContextCompat.GetColor turns the resource id into an ARGB value, and
        // ColorStateList.ValueOf applies that one color to every button state; Context must be
        // attached here.
        _goToCheckoutButton.BackgroundTintList = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Context!, colorId)));
#pragma warning restore CA1416
    }

    private void UpdateTabBarVisibility(bool visible) {
        // The bottom navigation is only touched while IsVisibleInCurrentTab is true, and it is
        // assumed non-null in that case.
        if (!IsVisibleInCurrentTab()) {
            return;
        }

        _bottomNavigation!.Visibility = Converter.BoolToVisible(visible);
    }

    public override void OnResume() {
        base.OnResume();

        // A new binding is made on every resume and handed to ViewLifecycleOwner through
        // AutoDispose.
        new EBind.EBinding { () => SetReceiveMethodProgress(ViewModel.ReceiveMethodProgress) }.AutoDispose(ViewLifecycleOwner);

        SetupSoftInputMode();
    }

    // Поля со статусом мы не можем отображать над клавиатурой т.к. кнопка скрывается во вьюхе, предлагаем пользователю просто закрыть клаву
    private void SetupSoftInputMode() {
        // The current mode is captured before it is overridden; if the activity or window is
        // missing it stays null, and restore then falls back to AdjustPan.
        _softInputMode = Activity?.Window?.Attributes?.SoftInputMode;
        RequireActivity().Window?.SetSoftInputMode(SoftInput.AdjustNothing);
    }

    public override void OnPause() {
        base.OnPause();

        RestoreSoftInputMode();
    }
    
    public override void OnHiddenChanged(bool hidden) {
        base.OnHiddenChanged(hidden);

        // The mode is switched here only once the fragment is at least Started; before that,
        // OnResume and OnPause handle it.
        if (Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Started)) {
            if (hidden) {
                RestoreSoftInputMode();
            } else {
                SetupSoftInputMode();
            }
        }
    }
    
    private void RestoreSoftInputMode() {
        RequireActivity().Window?.SetSoftInputMode(_softInputMode ?? SoftInput.AdjustPan);
    }

    /// <summary>
    /// Zero stands for no icon on rows that cannot expand.
    /// </summary>
    private int GetPriceExpandOrCollapseResourceId(bool canExpand, bool isExpanded) {
        if (!canExpand) {
            return 0;
        }

        return isExpanded ? Resource.Drawable.minus : Resource.Drawable.plus;
    }

    private void ShowQtyInputDialog(CartItemViewModel vm) {
        var view = LayoutInflater.Inflate(Resource.Layout.qty_input_dialog, null);
        var input = view.FindViewById<TextInputEditText>(Resource.Id.textInput);
        // The chained assignment seeds both ManualInputQty and the field with Qty, so pressing
        // Done without editing submits the current quantity.
        input.Text = vm.ManualInputQty = vm.Qty;
        
        input.TextChanged += (_, _) => {
            vm.ManualInputQty = input.Text;
        };

        // One listener covers both dismiss and cancel, so IsInputViewVisible is reset however the
        // dialog closes.
        var dismissListener = new Common.UiUtils.DialogInterfaceOnDismissListener(() => ViewModel.IsInputViewVisible = false);

        var dialog =
            new AlertDialog.Builder(Context!)
                .SetTitle(ViewModel.QtyDialogTitle)
                .SetMessage(vm.Title)
                .SetPositiveButton(ViewModel.QtyDialogDone, (_, _) => {
                    // The async handler is started without awaiting, so the flag below is cleared
                    // before the quantity change finishes.
                    ViewModel.OnChangeQtyDoneButtonClick(vm).SafeFireAndForget();

                    ViewModel.IsInputViewVisible = false;
                })
                .SetNegativeButton(ViewModel.QtyDialogClose, (_, _) => { })
                .SetView(view)
                .SetOnDismissListener(dismissListener)
                .SetOnCancelListener(dismissListener)
                .Create();
        dialog!.SetCanceledOnTouchOutside(true);

        // StateVisible asks for the keyboard when the dialog appears, and the focus request after
        // Show puts the cursor in the field.
        dialog.Window!.SetSoftInputMode(SoftInput.StateVisible);

        dialog.Show();
        input.RequestFocus();
    }

    /// <summary>
    /// Regular and reserved items share one cell layout and OnBindItem, while unavailable items use
    /// their own view model type, layout and binder.
    /// </summary>
    private void SetupRecyclerViews() {
        _itemsAdapter = new ObservableRecyclerAdapter<CartItemViewModel, CachingViewHolder> {
            CellLayoutId = Resource.Layout.favorites_item,
            DataSource = ViewModel.Items, // список всех товаров корзины
            BindViewHolderDelegate = OnBindItem
        };
        _itemsRecyclerView.SetAdapter(_itemsAdapter);

        _reservedItemsAdapter = new ObservableRecyclerAdapter<CartItemViewModel, CachingViewHolder> {
            CellLayoutId = Resource.Layout.favorites_item,
            DataSource = ViewModel.ItemsReserved, // список выгрузки
            BindViewHolderDelegate = OnBindItem
        };
        _reservedItemsRecyclerView.SetAdapter(_reservedItemsAdapter);

        _itemsUnavailableAdapter = new ObservableRecyclerAdapter<CartItemUnavailableViewModel, CachingViewHolder> {
            CellLayoutId = Resource.Layout.cart_item_unavailable,
            DataSource = ViewModel.ItemsUnavailable,
            BindViewHolderDelegate = OnBindItemUnavailable
        };
        _itemsUnavailableRecyclerView.SetAdapter(_itemsUnavailableAdapter);
    }
}
