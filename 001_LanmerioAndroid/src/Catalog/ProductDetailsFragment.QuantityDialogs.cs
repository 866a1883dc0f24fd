/*
 * Shows a dialog for manually editing a cart quantity and keeps its text field in step with the
 * view model's ManualInputQty. ShowQtyInputDialog seeds the field, attaches OnTextChanged and
 * detaches it again when the dialog is dismissed or cancelled. The Done button then hands the
 * quantity to the view model. Recommended items reuse the dialog from ProductItemViewHolder
 * instead.
 */
using AndroidX.ConstraintLayout.Widget;
using AndroidX.ViewPager2.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Controls.ZoomableImageSlider;
using Lanmerio.Android.Ecom.Cart;
using Lanmerio.Android.Ecom.Product;
using Lanmerio.Android.Recommendations;
using Lanmerio.Android.Reviews;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products.Gluings;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Lanmerio.Common.Profile.WaitList;
using Google.Android.Material.AppBar;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.TextField;
using System;
using System.Reactive;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Ecom.Products.Modifications;
using Lanmerio.Common.Ecom.Reviews.Model;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.AppCompat.App;
using AndroidX.Core.Text;
using AndroidX.Core.Widget;
using Google.Android.Material.Tabs;

namespace Lanmerio.Android.Catalog
{
    internal sealed partial class ProductDetailsFragment : BaseToolbarFragment<ProductDetailsViewModel>, TabLayout.IOnTabSelectedListener
    {
        void ShowQtyInputDialog(Unit _)
        {
            var inputView = LayoutInflater.Inflate(Resource.Layout.layout_user_quantity_rise_dialog, null);
            var input = inputView.FindViewById<TextInputEditText>(Resource.Id.edittext_qty);

            // The field and ManualInputQty are seeded before the handler is attached, so this
            // initial assignment does not reach OnTextChanged.
            input.Text = ViewModel.ManualInputQty = ViewModel.ItemsInCartCountPresentation;
            input.TextChanged += OnTextChanged;

            // One listener serves both dismiss and cancel; removing an already removed event
            // handler does nothing, so detaching twice is harmless.
            var disposeCallback = new DialogInterfaceOnDismissListener(() => input.TextChanged -= OnTextChanged);

            var dialog = new AlertDialog.Builder(Context)
                .SetTitle(ViewModel.QtyDialogTitle)
                .SetMessage(ViewModel.Title)
                .SetPositiveButton(ViewModel.QtyDialogDone, async (_, _) => await ViewModel.OnChangeQtyDoneButtonClick())
                .SetNegativeButton(ViewModel.QtyDialogClose, (_, __) => { })
                .SetView(inputView)
                .SetOnDismissListener(disposeCallback)
                .SetOnCancelListener(disposeCallback)
                .Create();

            dialog.SetCanceledOnTouchOutside(true);
            // Requesting a visible soft input state, together with the focus request after Show,
            // opens the keyboard on the field.
            dialog.Window.SetSoftInputMode(SoftInput.StateVisible);

            dialog.Show();

            input.RequestFocus();
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var input = (TextInputEditText)sender;

            // Writing input.Text below raises TextChanged again; this guard ends that re-entrant
            // call once the field matches ManualInputQty.
            if (input.Text == ViewModel.ManualInputQty)
            {
                return;
            }

            ViewModel.OnQtyEnteredManually(input.Text);

            // The field takes whatever ManualInputQty holds after the view model processed the
            // text, and the caret moves past the last character so typing continues at the end.
            input.Text = ViewModel.ManualInputQty;
            input.SetSelection(input.Text.Length);
        }

        void ShowQtyRecommendationsInputDialog(ProductItemViewModel vm)
        {
            ProductItemViewHolder.ShowQtyInputDialog(vm, LayoutInflater, Context);
        }
    }
}
