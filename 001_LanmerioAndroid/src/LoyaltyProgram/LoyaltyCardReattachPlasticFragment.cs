/*
 * Runs a full-screen bottom sheet where the user enters a card number and CVC to reattach a
 * plastic loyalty card. The view model is built from the navigation parameter stored in the
 * fragment's arguments, and the input fields, validation errors, button state and progress
 * indicator are bound to it. The view model asks for UI actions through commands: one opens a card
 * scanner dialog, and the other opens the success dialog. Both dialogs are shown with this
 * fragment as their target and a request code, and their results come back through OnResult. When
 * the sheet is hosted inside the card options dialog, success dismisses that parent dialog instead
 * of targeting this sheet.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;
using DryIoc;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using EBind;
using System;
using System.Reactive.Disposables;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyCardReattachPlasticFragment : BaseBottomSheetDialogFragment<LoyaltyCardReattachPlasticCardViewModel>,
        IFragmentResultReceiver<string>
    {
        /// <summary>
        /// Request code given to the success dialog; a result with this code makes OnResult dismiss
        /// this sheet.
        /// </summary>
        private const int FinalDialogRequestCode = 68854;
        private readonly FragmentFactory _fragmentFactory;
        /// <summary>
        /// Request code given to the scanner dialog; a result with this code is the scanned card
        /// number and is written into the number field.
        /// </summary>
        private const int CardScannerDialogRequestCode = 969521;

        /// <summary>
        /// Kept as fields so OnResult and the focus and key handlers can reach the inputs; set in
        /// OnViewCreated and cleared in OnDestroyView.
        /// </summary>
        private TextInputEditText? _cardNumberInput;
        private TextInputEditText? _cardCvcInput;
        private readonly DroidInfoMessageService droidInfoMessageService;

        public LoyaltyCardReattachPlasticFragment(FragmentFactory fragmentFactory,
            Func<LoyaltyCardReattachPlasticCardNavigationParameter, LoyaltyCardReattachPlasticCardViewModel> newViewModel)
                : base(thisFragment => newViewModel(thisFragment.RequireNavParam<LoyaltyCardReattachPlasticCardNavigationParameter>()))
        {
            _fragmentFactory = fragmentFactory;
            // Resolved here and cast with `as`, so the field is null if the registered service is
            // a different implementation.
            droidInfoMessageService = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IInfoMessageService>() as DroidInfoMessageService;
        }

        protected override int LayoutId => Resource.Layout.loyalty_card_reattach_plastic_dialog;

        public override int Theme => Resource.Style.BottomSheetTheme;

        protected override bool FullScreen => true;

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Points in-app messages at this sheet's root view while it is open; OnDestroyView
            // resets it to null.
            droidInfoMessageService.TopFragmentView = view as ViewGroup;

            var titleLabel = view.FindViewById<TextView>(Resource.Id.title)!;
            var subtitleLabel = view.FindViewById<TextView>(Resource.Id.subtitle)!;
            var cardNumberInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.card_number_input_layout)!;
            var cardCvcInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.card_cvc_input_layout)!;
            var signUpButton = view.FindViewById<MaterialButton>(Resource.Id.sign_up_button)!;
            var closeButton = view.FindViewById<Button>(Resource.Id.close_button)!;
            var progress = view.FindViewById<View>(Resource.Id.progress)!;
            _cardNumberInput = view.FindViewById<TextInputEditText>(Resource.Id.card_number_input)!;
            _cardCvcInput = view.FindViewById<TextInputEditText>(Resource.Id.card_cvc_input)!;

            titleLabel.Text = ViewModel.ScreenTitle;
            subtitleLabel.Text = ViewModel.Subtitle;
            subtitleLabel.SetVisibility(ViewModel.IsSubtitleVisible);
            cardNumberInputLayout.Hint = ViewModel.CardNumberTitle;
            cardCvcInputLayout.Hint = ViewModel.CardCvcTitle;
            signUpButton.Text = ViewModel.SignUpButtonTitle;
            closeButton.Text = ViewModel.CloseButtonTitle;
            // Enter in the CVC field is handled by OnKeyboardKeyPressed, which hides the keyboard
            // instead of moving to another field.
            _cardCvcInput.SetOnKeyListener(new ViewOnKeyListener(OnKeyboardKeyPressed));
            // The scanner icon only notifies the view model; the dialog is opened when the view
            // model raises OpenCardScannerCommand, which is subscribed below.
            cardNumberInputLayout.SetEndIconOnClickListener(new ViewOnClickListener(_ => ViewModel.OnOpenCardScanner()));

            // The entries above OneWay connect the text fields and view-model properties; the
            // entries after it only push view-model values into the views, so a valid field gets a
            // null error and its message disappears; all bindings are disposed with the view
            // lifecycle.
            new EBinding
            {
                () => _cardNumberInput.Text == ViewModel.CardNumberText,
                () => _cardCvcInput.Text == ViewModel.CardCvcText,
                EqualityFlag.OneWay,
                () => cardNumberInputLayout.Error == (ViewModel.IsCardNumberValid ? null : ViewModel.CardNumberValidationHint),
                () => cardCvcInputLayout.Error == (ViewModel.IsCardCvcValid ? null : ViewModel.CardCvcValidationHint),
                () => signUpButton.Enabled == ViewModel.IsSignUpButtonEnabled,
                () => progress.SetVisibility(ViewModel.State == VisualState.InProgress),
                { _cardNumberInput, nameof(View.FocusChange), OnCardNumberFocusChanged },
                { _cardCvcInput, nameof(View.FocusChange), OnCardCvcFocusChanged },
                { signUpButton, nameof(View.Click), OnSignUpClicked },
                { closeButton, nameof(View.Click), Dismiss },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);

            // Both subscriptions are tied to the view lifecycle, so they end when the view is
            // destroyed and are made again on the next OnViewCreated.
            ViewModel.ShowSuccessfullyReattachedCommand.SafeSubscribe(ShowSuccessfullyReattached, ViewLifecycleOwner);
            ViewModel.OpenCardScannerCommand.SafeSubscribe(_ => OpenCardScanner(), ViewLifecycleOwner);
        }

        public override void OnDestroyView()
        {
            // Clears references to views that are being destroyed before the base teardown runs.
            droidInfoMessageService.TopFragmentView = null;
            _cardCvcInput = null;
            _cardNumberInput = null;
            base.OnDestroyView();
        }

        private void OnSignUpClicked()
        {
            // Hides the keyboard before sign-up starts; progress and button state then follow
            // through the bindings.
            RequireDialog().HideKeyboardInDialog();
            ViewModel.SignUp();
        }

        /// <summary>
        /// Routes results by request code and ignores any other code.
        /// </summary>
        public void OnResult(int requestCode, string value)
        {
            if (requestCode == CardScannerDialogRequestCode)
            {
                _cardNumberInput.Text = value;
            }
            else if (requestCode == FinalDialogRequestCode)
            {
                Dismiss();
            }
        }

        /// <summary>
        /// Consumes Enter by requesting focus on the root view and hiding the keyboard; any other
        /// key returns false so normal typing still works.
        /// </summary>
        private bool OnKeyboardKeyPressed(View arg1, [GeneratedEnum] Keycode keyCode, KeyEvent arg3)
        {
            if (keyCode == Keycode.Enter)
            {
                View.RequestFocus();
                View.HideKeyboard(Activity);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs on every focus change but acts only when the field loses focus, so the number is
        /// checked when the user leaves the field and not on each keystroke.
        /// </summary>
        private void OnCardNumberFocusChanged()
        {
            if (!_cardNumberInput.HasFocus)
            {
                ViewModel.OnFinishCardNumberInput();
            }
        }

        /// <summary>
        /// Same rule as the card number: the CVC is finished only on loss of focus.
        /// </summary>
        private void OnCardCvcFocusChanged()
        {
            if (!_cardCvcInput.HasFocus)
            {
                ViewModel.OnFinishCardCvcInput();
            }
        }

        /// <summary>
        /// The scanner targets this fragment with the scanner request code, so the scanned value
        /// comes back through OnResult.
        /// </summary>
        private void OpenCardScanner()
        {
            var scanner = _fragmentFactory.Instantiate<CardScannerDialogFragment>();
            scanner.SetTargetFragment(this, CardScannerDialogRequestCode);
            scanner.Show(ParentFragmentManager, null);
        }

        /// <summary>
        /// When the parent is the options dialog, that dialog is dismissed and the success dialog
        /// has no target, so no result comes back here; otherwise it targets this sheet, and its
        /// result dismisses it through OnResult.
        /// </summary>
        private void ShowSuccessfullyReattached(LoyaltyCardReattachPlasticCardNavigationParameter parameter)
        {
            var fragment = _fragmentFactory.Instantiate<LoyaltyCardReattachedFragment>();
            if (ParentFragment is LoyaltyRolloutCardOptionsDialogFragment optionsDialogFragment)
            {
                optionsDialogFragment.Dismiss();
            }
            else
            {
                fragment.SetTargetFragment(this, FinalDialogRequestCode);
            }
            // The success dialog gets the same navigation parameter as its arguments.
            fragment.Arguments = parameter.ToNavBundle();
            fragment.Show(ParentFragmentManager, null);
        }
    }
}
