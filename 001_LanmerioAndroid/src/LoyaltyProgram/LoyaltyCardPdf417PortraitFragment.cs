/*
 * Shows a loyalty card as a PDF417 barcode in a full-screen bottom-sheet dialog, together with the
 * card number and notices for a blocked card or a lost connection. Screen brightness is saved and
 * raised to maximum when the fragment attaches, then restored on dismiss just before the view
 * model's close command fires. OnViewCreated sets the fixed texts once and binds the changing
 * values and both button clicks with an EBinding that is disposed with the view lifecycle. The
 * barcode image is redrawn only through the QrCode setter, which that binding drives.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using AndroidX.Fragment.App;
using System.Reactive;
using Android.Widget;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyCardPdf417PortraitFragment : BaseBottomSheetDialogFragment<LoyaltyCardQrPreviewViewModel>
    {
        /// <summary>
        /// Window brightness captured just before it is forced to maximum, so that dismissing the
        /// dialog can put back whatever value was in effect, including a negative "use system
        /// setting" value.
        /// </summary>
        private float _previousBrightness;

        private ImageView _qrCodeImage;
        private string _qrCode;

        /// <summary>
        /// The base class calls this factory with the fragment itself, so the view model is built
        /// from the navigation parameter attached to this fragment.
        /// </summary>
        public LoyaltyCardPdf417PortraitFragment(Func<LoyaltyCardQrPreviewViewModel.Parameter, LoyaltyCardQrPreviewViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.NavParam<LoyaltyCardQrPreviewViewModel.Parameter>()))
        {
        }

        public override int Theme => Resource.Style.MaxBottomSheetDialogTheme;
        protected override bool IsDragToCloseEnabled => true;

        public string QrCode
        {
            get => _qrCode;
            set
            {
                // Returning early on an unchanged value avoids regenerating the same barcode
                // bitmap when the binding pushes a value again.
                if (_qrCode == value) return;
                _qrCode = value;

                // A null or blank code is still stored, but the image keeps its previous barcode
                // instead of being cleared.
                if (string.IsNullOrWhiteSpace(value)) return;
                // This needs _qrCodeImage to exist already, which is why OnViewCreated assigns it
                // before creating the binding that writes QrCode.
                _qrCodeImage.SetPDF417Code(value);
            }
        }

        protected override int LayoutId => Resource.Layout.fragment_loyalty_card_qr_preview_portrait;
        protected override bool FullScreen => true;
        private Window Window => RequireActivity().Window;
        
        #region Life cycle

        public override void OnViewCreated(View view, global::Android.OS.Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var titleLabel = view.FindViewById<TextView>(Resource.Id.title)!;
            var cardNumberTitleLabel = view.FindViewById<TextView>(Resource.Id.card_number_title)!;
            var cardNumberLabel = view.FindViewById<TextView>(Resource.Id.card_number)!;
            var cardBlockedLabel = view.FindViewById<TextView>(Resource.Id.card_blocked_label)!;
            var noInternetTitleLabel = view.FindViewById<TextView>(Resource.Id.no_internet_title)!;
            var noInternetDescriptionLabel = view.FindViewById<TextView>(Resource.Id.no_internet_description)!;
            var saveToWalletButton = view.FindViewById<View>(Resource.Id.save_to_wallet_button)!;
            var closeButton = view.FindViewById<Button>(Resource.Id.close_button)!;
            // This must be assigned before the EBinding below, because that binding's first push
            // calls the QrCode setter, which draws into this image.
            _qrCodeImage = view.FindViewById<ImageView>(Resource.Id.loyalty_card_image)!;

            // These texts are copied once and are not updated if the view model changes them
            // later.
            titleLabel.Text = ViewModel.ScreenTitle;
            cardNumberTitleLabel.Text = ViewModel.YourCardNumber;
            cardBlockedLabel.Text = ViewModel.CardIsBlockedText;
            noInternetTitleLabel.Text = ViewModel.NoInternetConnectionTitle;
            noInternetDescriptionLabel.Text = ViewModel.NoInternetConnectionDescription;
            closeButton.Text = ViewModel.CloseButtonText;

            // The clicks run the save-to-wallet command or Dismiss, and AutoDisposeOnDestroy ties
            // every binding to the view lifecycle, so nothing stays subscribed after the view is
            // destroyed.
            new EBinding
            {
                () => QrCode == ViewModel.QrCode,
                () => cardNumberLabel.Text == ViewModel.CardNumber,
                () => cardBlockedLabel.SetVisibility(ViewModel.IsCardBlocked),
                () => noInternetTitleLabel.SetVisibility(ViewModel.IsNotInternetConnectionVisible),
                () => noInternetDescriptionLabel.SetVisibility(ViewModel.IsNotInternetConnectionVisible),
                () => saveToWalletButton.SetVisibility(ViewModel.SaveToWalletEnabled),
                { saveToWalletButton, nameof(View.Click), ViewModel.SaveToWalletCommand.Trigger },
                { closeButton, nameof(View.Click), Dismiss },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        public override void OnAttach(global::Android.Content.Context context)
        {
            base.OnAttach(context);
            // Brightness is raised as soon as the fragment is attached, which is the point from
            // which RequireActivity can return the hosting activity's window.
            SetBrightnessToMaximum();
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            // Brightness is restored before the close command runs, so the window is back to its
            // earlier value whatever that command does next.
            RestoreBrightness();
            ViewModel.CloseCommand.Trigger();
        }
        
        #endregion

        #region Brightness Handling

        private void SetBrightnessToMaximum()
        {
            // The layout attributes are modified and then assigned back to Window.Attributes,
            // because editing the object alone does not change the window; 1f is full brightness.
            var layoutParams = Window.Attributes;
            _previousBrightness = layoutParams.ScreenBrightness;
            layoutParams.ScreenBrightness = 1f;
            Window.Attributes = layoutParams;
        }

        private void RestoreBrightness()
        {
            // This reassigns the saved value in the same read-modify-write way that
            // SetBrightnessToMaximum uses.
            var layoutParams = Window.Attributes;
            layoutParams.ScreenBrightness = _previousBrightness;
            Window.Attributes = layoutParams;
        }

        #endregion
    }
}
