/*
 * Shows a promotion image in a dialog and hands both taps to the view model: tapping the image
 * asks it to open the promo, and tapping the close button asks it to close. The dialog dismisses
 * itself only when the view model's close-screen command fires. The view model is built from the
 * navigation parameter stored in the fragment's arguments.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Promotions.ExtraPromotions;
using EBind;

namespace Lanmerio.Android.Promotions.ExtraPromotions
{
    internal class ExtraPromotionFragment : BaseDialogFragment<ExtraPromotionViewModel>
    {
        /// <summary>
        /// The factory runs with the fragment itself, so the view model is built from the parameter
        /// the fragment was opened with; without that parameter in its arguments there is no view
        /// model.
        /// </summary>
        public ExtraPromotionFragment(Func<ExtraPromotionViewModel.Parameter, ExtraPromotionViewModel> newViewModel) : base(thisFragment =>
            newViewModel.Invoke(thisFragment.RequireNavParam<ExtraPromotionViewModel.Parameter>()))
        {
        }

        protected override int LayoutId => Resource.Layout.fragment_promotion_extra;

        public override int Theme => Resource.Style.ExtraPromotionDialogTheme;

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var imageView = view.FindViewById<ImageView>(Resource.Id.ivPromotion);
            var closeButton = view.FindViewById<ImageView>(Resource.Id.btnClose);

            imageView.FromUrlDownsample(ViewModel.ImageUrl);

            new EBinding
            {
                { imageView, nameof(imageView.Click), () => ViewModel.OpenPromo() },
                { closeButton, nameof(closeButton.Click), () => ViewModel.Close() }
            }.AutoDisposeOnDestroy(this.ViewLifecycleOwner);

            // Close() on the view model does not dismiss anything itself; the dialog goes away
            // only when this command fires. The subscription ends with the view lifecycle.
            ViewModel.OnClosePromoScreenCommand.SafeSubscribe(_ =>
            {
                this.Dismiss();
            }, this.ViewLifecycleOwner);
        }

        public override Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            var window = dialog.Window;
            // The window can be null, hence the null check; LayoutNoLimits lets the dialog's
            // window lay out past the screen bounds instead of being inset by them.
            window?.AddFlags(WindowManagerFlags.LayoutNoLimits);

            return dialog;
        }
    }
}
