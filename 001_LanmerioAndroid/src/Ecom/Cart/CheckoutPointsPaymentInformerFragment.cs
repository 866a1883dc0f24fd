/*
 * Shows a bottom-sheet informer about paying with points, with a title and a description, using a
 * view model built from the navigation parameter. A tap on the close icon is passed to the view
 * model, and the sheet is dismissed only when the view model's CloseCommand fires.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using DryIoc;
using EBind;

namespace Lanmerio.Android.Ecom.Cart;

internal class CheckoutPointsPaymentInformerFragment : BaseBottomSheetDialogFragment<CheckoutPointsPaymentInformerViewModel>
{
    public CheckoutPointsPaymentInformerFragment(Func<CheckoutPointsPaymentInformerViewModel.Parameter, CheckoutPointsPaymentInformerViewModel> newViewModel) : 
        base(thisFragment => newViewModel(thisFragment.RequireNavParam<CheckoutPointsPaymentInformerViewModel.Parameter>()))
    {
        
    }

    public override int Theme => Resource.Style.OptionsMenuTheme;
    protected override int LayoutId => Resource.Layout.included_checkout_points_payment_informer;
    /// <summary>
    /// A false value keeps the dialog as a partial-height sheet instead of expanding it to full
    /// screen.
    /// </summary>
    protected override bool FullScreen => false;

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var title = view.FindViewById<TextView>(Resource.Id.title);
        var description = view.FindViewById<TextView>(Resource.Id.description);
        var closeBtn = view.FindViewById<ImageView>(Resource.Id.prefCbClose);

        title.Text = ViewModel.Title;
        description.AddLinkedText(ViewModel.Description);

        // The subscription is tied to the view lifecycle, so it ends when the view is destroyed.
        ViewModel.CloseCommand.SafeSubscribe(_ =>
        {
            Dismiss();
        }, ViewLifecycleOwner);

        var binding = new EBinding
        {
            {closeBtn, nameof(closeBtn.Click), ViewModel.OnCloseClick},
        };

        binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

}
