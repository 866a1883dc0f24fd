/*
 * Shows a full-height bottom sheet for entering a PIN to change a phone number, and reports back
 * whether the phone changed. The constructor builds the view model from the fragment's own
 * navigation parameter. OnCreate returns false on back press and passes the close command's result
 * before dismissing. OnShow sizes the sheet and attaches a callback whose state stream forces the
 * sheet back to expanded. OnViewCreated binds the widgets to the view model, and OnDismiss
 * detaches the callback.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomSheet;
using Android.Util;
using Lanmerio.Common.Profile;
using AndroidX.Lifecycle;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Lanmerio.Android.Ecom.PriceChecker;
using Google.Android.Material.TextField;
using AndroidX.AppCompat.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Base.UI.Views;

namespace Lanmerio.Android.Profile
{
    class EnterPinToUpdatePhoneFragment : BaseBottomSheetDialogFragment<EnterPinToUpdatePhoneViewModel>
    {
        /// <summary>
        /// The factory runs when the base class asks for the view model, so the navigation
        /// parameter must already be set on this fragment.
        /// </summary>
        public EnterPinToUpdatePhoneFragment(Func<EnterPinToUpdatePhoneViewModel.Parameter, EnterPinToUpdatePhoneViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<EnterPinToUpdatePhoneViewModel.Parameter>()))
        {
        }
        protected override int LayoutId => Resource.Layout.EnterPinToUpdatePhoneFragment;

        BottomSheetBehavior _behavior;
        /// <summary>
        /// This one instance per fragment is subscribed to once in OnCreate, attached in
        /// SetFullHeight and removed in OnDismiss.
        /// </summary>
        readonly BottomSheetCallback _callback = new BottomSheetCallback();
    
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Back press reports false (phone not changed) and does not call Dismiss here.
            Activity.OnBackPressedDispatcher.AddCallback(this, new Base.DelegateOnBackPressedCallback(() =>
            {
                this.ReturnResult(false);
            }));

            // Results arrive on the main thread scheduler because returning a result and
            // dismissing touch the UI.
            ViewModel.CloseCommand
	             .ObserveOn(global::Lanmerio.Common.Helpers.MainThread.Scheduler)
	             .Subscribe(result =>
	             {
                     this.ReturnResult(result.WasPhoneChanged);
                     Dismiss();
	             })
	             .AutoDispose(this, Lifecycle.Event.OnDestroy);

            // Every reported state change, such as a drag, snaps the sheet back to expanded so it
            // cannot be collapsed; _behavior is still null until OnShow has run.
            _callback.State
                     .Subscribe(p =>
                     {
                         if (_behavior != null)
                         {
                             _behavior.State = BottomSheetBehavior.StateExpanded;
                         }
                     })
                     .AutoDispose(this, Lifecycle.Event.OnDestroy);
        }
        public override void OnShow(IDialogInterface dialog)
        {
            BottomSheetDialog d = (BottomSheetDialog) dialog;
            SetFullHeight(d);
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var messageLabel = view.FindViewById<HighlightedTextView>(Resource.Id.messageLabel);
            var pinInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.pinInputLayout);
            var pinInput = view.FindViewById<TextInputEditText>(Resource.Id.pinInput);
            var getPinButton = view.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.getPinButton);
            var closeButton = view.FindViewById<AppCompatImageButton>(Resource.Id.closeButton);
            pinInputLayout.Hint = ViewModel.PlaceholderString;
            // Caps typed input at PinLength characters.
            pinInput.SetFilters(new global::Android.Text.IInputFilter[] {new global::Android.Text.InputFilterLengthFilter(EnterPinToUpdatePhoneViewModel.PinLength)});

            // The bindings are disposed with the view lifecycle, not the fragment's, because the
            // views are recreated with it.
            var eBinding = new EBind.EBinding();
            eBinding.Add(() => messageLabel.AttributedText == ViewModel.Hint);
            eBinding.Add(getPinButton, nameof(getPinButton.Click), () => ViewModel.GetPinAsync());
            eBinding.Add(closeButton, nameof(closeButton.Click), ViewModel.ClosePage );
            eBinding.Add(() => getPinButton.Text == ViewModel.ButtonTitle);
            eBinding.Add(() => getPinButton.Enabled == ViewModel.IsGetPinButtonEnabled);
            eBinding.Add(() => pinInputLayout.HelperText == ViewModel.HelperText);
            eBinding.Add(() => pinInput.Text == ViewModel.PinText);
            eBinding.AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
        }
        public override void OnDismiss(IDialogInterface dialog)
	    {
            base.OnDismiss(dialog);
            // Null-conditional because the dialog may be dismissed before OnShow has attached the
            // callback.
            _behavior?.RemoveBottomSheetCallback(_callback);
        }
        void SetFullHeight(BottomSheetDialog bottomSheetDialog)
	    {
            View bottomSheet = bottomSheetDialog.FindViewById<View>(Resource.Id.design_bottom_sheet);
            _behavior = BottomSheetBehavior.From(bottomSheet);
            _behavior.AddBottomSheetCallback(_callback);
            // Makes the half-expanded height almost zero.
            _behavior.HalfExpandedRatio = 0.00000001f;
            var layoutParams = bottomSheet.LayoutParameters;
            var windowHeight = GetWindowHeight();
            if (layoutParams != null)
            {
                // Leaves a 10 dp gap at the top, e.g. a 2000 px window at density 3 gives 2000 -
                // 30 = 1970 px; if there are no layout params, the height stays unchanged.
                layoutParams.Height = windowHeight - (int) Base.ActivityExtensions.ConvertDpToPx(Activity, 10);
            }
            bottomSheet.LayoutParameters = layoutParams;
            _behavior.State = BottomSheetBehavior.StateExpanded;
            // With hiding turned off, dragging down cannot hide the sheet.
            _behavior.Hideable = false;
        }
        int GetWindowHeight()
        {
            // Reads the height in pixels from the default display of the hosting activity.
            var displayMetrics = new DisplayMetrics();
            ((global::Android.App.Activity)Context).WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
            return displayMetrics.HeightPixels;
        }
    }
}
