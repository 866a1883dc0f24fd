/*
 * Shows a bottom sheet with a title, a message and two choices about changing the cart items, plus
 * a close icon. Its view model is created by a factory from the navigation parameter the fragment
 * was opened with. The close icon and the stay button both trigger CloseCommand, which OnCreate
 * turns into Dismiss; the apply button triggers ChangeCartApplyChangeCommand. A progress indicator
 * follows the view model's State, and every dismissal also triggers CloseParentPopup.
 */
using System;
using System.Reactive.Linq;

using Android.OS;
using Android.Views;
using Android.Widget;

using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Extensions;
using Google.Android.Material.Button;
using EBind;

namespace Lanmerio.Android.Ecom.AddressStoreSelection;

internal class ChangeCartItemsPopupFragment : BaseBottomSheetDialogFragment<ChangeCartItemsPopupViewModel>
{
    /// <summary>
    /// The base class gets a factory that reads the required navigation parameter from this
    /// fragment, so the fragment must be opened with a ChangeCartItemsPopupViewModel.Parameter.
    /// </summary>
    public ChangeCartItemsPopupFragment(Func<ChangeCartItemsPopupViewModel.Parameter, ChangeCartItemsPopupViewModel> newViewModel) : base(thisFragment => newViewModel(thisFragment.RequireNavParam<ChangeCartItemsPopupViewModel.Parameter>())) { }

    protected override int LayoutId => Resource.Layout.fragment_change_cart_items_popup;
    public override int Theme => Resource.Style.OwBottomSheetDialog;
    /// <summary>
    /// OnDismiss calls Trigger on this, so it has to be assigned before the sheet can be dismissed.
    /// </summary>
    public UICommand CloseParentPopup { get; set; }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // Subscribed in OnCreate with the fragment as owner, not the view lifecycle.
        ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var progress = view.RequireView<View>(Resource.Id.progressIndicator);
        var titleTextView = view.RequireView<TextView>(Resource.Id.changeCartTitleTextView);
        var messageTextView = view.RequireView<TextView>(Resource.Id.changeCartMessageTextView);
        var closeButton = view.RequireView<ImageView>(Resource.Id.closeButton);
        var stayAtCurrentShopButton = view.RequireView<MaterialButton>(Resource.Id.changeCartStayAtCurrentShopButton);
        var applyChangeButton = view.RequireView<MaterialButton>(Resource.Id.changeCartApplyChangeButton);

        titleTextView.Text = ViewModel.ChangeCartTitle;
        messageTextView.Text = ViewModel.ChangeCartMessage;
        stayAtCurrentShopButton.Text = ViewModel.ChangeCartStayAtCurrentShopText;
        applyChangeButton.Text = ViewModel.ChangeCartApplyChangeText;

        var eBinding = new EBinding();

        eBinding.Add(closeButton,
            "Click",
            () => ViewModel.CloseCommand.Trigger());

        eBinding.Add(stayAtCurrentShopButton,
            "Click",
            () => ViewModel.CloseCommand.Trigger());

        eBinding.Add(applyChangeButton,
            "Click",
            () => ViewModel.ChangeCartApplyChangeCommand.Trigger());

        eBinding.AutoDisposeOnDestroy(ViewLifecycleOwner);

        // StartWith pushes the current state first, so the indicator is right before any change;
        // ObserveOn keeps the Visibility update on the main thread.
        this.ViewModel
            .OnPropertyChanges(x => x.State)
            .StartWith(ViewModel.State)
            .ObserveOn(Lanmerio.Common.Helpers.MainThread.Scheduler)
            .Subscribe(state =>
            {
                progress.Visibility = (state == VisualState.Loading).BoolToVisible();
            }) .AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    public override void OnDismiss(global::Android.Content.IDialogInterface dialog)
    {
        base.OnDismiss(dialog);
        // Runs on every dismissal, including the Dismiss called for CloseCommand.
        CloseParentPopup.Trigger();
    }
}
