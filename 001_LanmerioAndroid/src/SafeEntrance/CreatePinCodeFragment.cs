/*
 * Lets the user create a PIN. Each digit tapped on the PinArea goes to the view model, and the pin
 * indicators are redrawn whenever the view model raises CodeStates. Texts come from bindings, and
 * a wrong entry shows the error label in place of the subtitle. The close command and the back
 * button both end in TryCloseAndPassControlToCaller. It pops the back stack only when the fragment
 * was opened with GetProfileBundle arguments, and then notifies the target fragment if that
 * fragment is a flow handler.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Activity;
using AndroidX.AppCompat.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.SafeEntrance.Enums;
using Lanmerio.Common.SafeEntrance.ViewModels;
using System.Linq;

namespace Lanmerio.Android.SafeEntrance
{
    internal class CreatePinCodeFragment : BaseFragment<CreateBiometryViewModel>
    {
        private const string shouldClosePageKey = "closeKey";

        private PinArea _pinArea;
        private TextView _subtitle;
        private TextView _errorLabel;

        private OnBackPressedCallback _backPressCallback;

        public CreatePinCodeFragment(Func<AndroidX.Fragment.App.Fragment, CreateBiometryViewModel> newViewModel) : base(newViewModel)
        { }

        protected override int LayoutId => Resource.Layout.fragment_create_pincode;

        [Obsolete("deprecated")]
        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Subscribed for the fragment's lifetime, so a close request is still handled while
            // the view is being re-created.
            ViewModel.CloseCommand.SafeSubscribe(_ => TryCloseAndPassControlToCaller(), this);

            // Back does not simply pop the page; it takes the same path as the close command.
            _backPressCallback = RequireActivity().OnBackPressedDispatcher.AddCallback(this, () => { TryCloseAndPassControlToCaller(); });
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var title = view.FindViewById<TextView>(Resource.Id.title);
            var description = view.FindViewById<TextView>(Resource.Id.description);
            _pinArea = view.FindViewById<PinArea>(Resource.Id.pin_area);
            _subtitle = view.FindViewById<TextView>(Resource.Id.subtitle_text_view);
            _errorLabel = view.FindViewById<TextView>(Resource.Id.error_text_view);

            title.Text = ViewModel.Title;

            // The second step changes the description and subtitle; a mismatch shows the error text.
            new EBind.EBinding
            {
                () => description.Text == ViewModel.Description,
                () => _subtitle.Text == ViewModel.Subtitle,
                () => _errorLabel.Text == ViewModel.EnteredWrongPinCode,
            }.AutoDispose(ViewLifecycleOwner);

            // The fragment keeps no digits itself; the view model holds the code being entered.
            _pinArea.OnNumberClicked += (_, i) => ViewModel.AddPinCodeDigit(i);
            _pinArea.OnDeleteNumberClicked += (_, __) => ViewModel.RemovePinCodeDigit();

            // A true value hides the subtitle and shows the error label, and false does the
            // reverse.
            ViewModel.OnWrongPinCode.SafeSubscribe(OnWrongPinCode, ViewLifecycleOwner);

            // The view model changes the list in place and raises CodeStates for it.
            ViewModel.OnPropertyChanges(x => x.CodeStates).SafeSubscribe(_ => SetPins(), ViewLifecycleOwner);
        }

        private void TryCloseAndPassControlToCaller()
        {
            // A missing key or null Arguments count as false, so by default the page stays on the
            // back stack and only the caller is notified.
            if (Arguments?.GetBoolean(shouldClosePageKey, false) == true)
            {
                Activity.SupportFragmentManager.PopBackStack();
            }

            (TargetFragment as ISafeEntranceFlowHandler)?.Handle();
        }

        private void OnWrongPinCode(bool isWrongPinCodeEntered)
        {
            _subtitle.SetVisibility(!isWrongPinCodeEntered);
            _errorLabel.SetVisibility(isWrongPinCodeEntered);
        }

        private void SetPins()
        {
            // ToArray gives the PinArea its own array, separate from the view model's list, which
            // that list's in-place changes do not alter.
            _pinArea.Pins = ViewModel.CodeStates.ToArray();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                _backPressCallback.Dispose();
            }
        }

        /// <summary>
        /// Builds arguments for a launch in which closing should also pop this page off the
        /// activity's back stack.
        /// </summary>
        public static Bundle GetProfileBundle()
        {
            var bundle = new Bundle();
            bundle.PutBoolean(shouldClosePageKey, true);
            return bundle;
        }
    }
}
