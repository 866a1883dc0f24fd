/*
 * Shows a bottom sheet with delivery price details: a title and two rows, price and over-price,
 * each with a label and a value taken from the view model. Each row is shown or hidden as a whole
 * according to its own flag. Tapping the close image triggers CloseCommand, and whenever
 * CloseCommand emits the dialog is dismissed. That subscription, like the click binding, is tied
 * to the view's lifetime.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Extensions;
using EBind;
using System;
using Converter = Lanmerio.Android.Base.Converter;

namespace Lanmerio.Android.Ecom.Cart
{
    internal class DeliveryWeightFragment : BaseBottomSheetDialogFragment<DeliveryWeightViewModel>
    {
        protected override int LayoutId => Lanmerio.Cart.Droid.Resource.Layout.delivery_weight_dialog;

        public override int Theme => Resource.Style.LanmerioBottomSheetDialogStyle;

        /// <summary>
        /// The view model is built from the navigation parameter attached to this fragment.
        /// </summary>
        public DeliveryWeightFragment(Func<DeliveryWeightViewModel.Parameter, DeliveryWeightViewModel> newViewModel) : base(
            thisFragment => newViewModel(thisFragment.NavParam<DeliveryWeightViewModel.Parameter>()))
        {
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var title = view.FindViewById<TextView>(Lanmerio.Cart.Droid.Resource.Id.tv_title);
            var imageClose = view.FindViewById<ImageView>(Lanmerio.Cart.Droid.Resource.Id.img_close);
            var delivery_price_text_view = view.FindViewById<TextView>(Lanmerio.Cart.Droid.Resource.Id.tv_delivery_price_text);
            var delivery_price_view = view.FindViewById<TextView>(Lanmerio.Cart.Droid.Resource.Id.tv_delivery_price);
            var delivery_over_price_text_view = view.FindViewById<TextView>(Lanmerio.Cart.Droid.Resource.Id.tv_delivery_over_price_text);
            var delivery_over_price_view = view.FindViewById<TextView>(Lanmerio.Cart.Droid.Resource.Id.tv_delivery_over_price);
            title.Text = ViewModel.Title;
            delivery_price_text_view.Text = ViewModel.DeliveryPriceText;
            delivery_price_view.Text = ViewModel.DeliveryPrice;
            delivery_over_price_text_view.Text = ViewModel.DeliveryOverPriceText;
            delivery_over_price_view.Text = ViewModel.DeliveryOverPrice;
            // The label and value of each row read the same flag, so a row never shows a value
            // without its label. For example, with DeliveryPriceVisible false and
            // DeliveryOverPriceVisible true, only the over-price row appears.
            delivery_price_text_view.Visibility = Converter.BoolToVisible(ViewModel.DeliveryPriceVisible);
            delivery_price_view.Visibility = Converter.BoolToVisible(ViewModel.DeliveryPriceVisible);
            delivery_over_price_text_view.Visibility = Converter.BoolToVisible(ViewModel.DeliveryOverPriceVisible);
            delivery_over_price_view.Visibility = Converter.BoolToVisible(ViewModel.DeliveryOverPriceVisible);
            // The click only triggers the command. The actual dismissal happens in the
            // subscription below, so any other trigger of CloseCommand closes the dialog the same
            // way.
            new EBinding
                {
                    { imageClose, nameof(View.Click), ViewModel.CloseCommand.Trigger },
                }
                .AutoDisposeOnDestroy(ViewLifecycleOwner);
            // Subscribed against ViewLifecycleOwner, so Dismiss is no longer called once this view
            // is destroyed.
            ViewModel
                .CloseCommand
                .SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
        }
    }
}
