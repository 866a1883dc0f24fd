/*
 * Hosts a QR-only scanner inside a CardScannerDialogFragment parent and shows prompts, a coloured
 * focus frame, status snacks and a manual entry button. OnViewCreated looks up the views and binds
 * the texts and the button click to the view model. It then subscribes to the frame state and to
 * the close and manual-entry commands, each tied to the view lifecycle. Every exit hands a string
 * to the parent through SetResult: the extracted card number when a result arrives, or an empty
 * string on close or manual entry. Scans are dropped while the view model reports processing.
 * Alerts swap the snack and the button using transitions built once for each view.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.Transitions;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.Scanner;
using Lanmerio.Android.Ecom.PriceChecker;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.PriceChecker;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;
using Com.Google.Zxing;
using Com.Journeyapps.Barcodescanner;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram
{
    /// <summary>
    /// Fragment, который отображает QR-scanner с сообщениями, оверлэем и кнопкой ручного ввода
    /// </summary>
    [ScannerFragment]
    internal class CardScannerFragment : OldBaseScannerFragment<CardScannerViewModel>
    {
        /// <summary>
        /// Assigned in OnViewCreated; ShowAlert and BuildAnimationSet read them, so both must run
        /// after the lookups there.
        /// </summary>
        private TextView _snackText;
        private Button _enterButton;
        private FrameLayout _progressLayout;
        private Guideline _bottomGuideline;
        private ConstraintLayout _focusOverlay;
        private FrameLayout _actionLayout;
        private LinearLayout _snackLayout;
        private ImageView _snackIcon;
        /// <summary>
        /// Built by BuildAnimationSet: the In set fades the snack and slides the button, the Out
        /// set fades the button and slides the snack.
        /// </summary>
        private Transition _snackTransitionIn;
        private Transition _snackTransitionOut;

        /// <param name="newViewModel"><inheritdoc /></param>
        public CardScannerFragment(Func<Fragment, CardScannerViewModel> newViewModel) : base(newViewModel)
        {
        }

        /// <inheritdoc />
        protected override int LayoutId => Resource.Layout.fragment_card_scanner;

        /// <inheritdoc />
        protected override BarcodeFormat[] Formats => new[] { BarcodeFormat.QrCode };

        /// <inheritdoc />
        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            // Base setup runs first; HeaderTextView, SubHeaderTextView and BarcodeView used below
            // are inherited members.
            base.OnViewCreated(view, savedInstanceState);

            _bottomGuideline = view.FindViewById<Guideline>(Resource.Id.bottomGuideline);
            _focusOverlay = view.FindViewById<ConstraintLayout>(Resource.Id.focusOverlay);
            _actionLayout = view.FindViewById<FrameLayout>(Resource.Id.actionLayout);
            _snackLayout = view.FindViewById<LinearLayout>(Resource.Id.snackLayout);
            _snackIcon = view.FindViewById<ImageView>(Resource.Id.snackIcon);
            _snackText = view.FindViewById<TextView>(Resource.Id.snackText);
            _enterButton = view.FindViewById<Button>(Resource.Id.enterButton);
            _progressLayout = view.FindViewById<FrameLayout>(Resource.Id.progressLayout);


            // Three one-way text bindings from the view model, plus the button click that calls
            // EnterManually; the whole binding is disposed when the view lifecycle is destroyed.
            new EBinding()
                .Add(() => _enterButton.Text == ViewModel.EnterManuallyText)
                .Add(() => HeaderTextView.Text == ViewModel.TopPrompt)
                .Add(() => SubHeaderTextView.Text == ViewModel.PromptAboveFocusWindow)
                .Add(_enterButton, nameof(Button.Click), () => ViewModel.EnterManually())
                .AutoDisposeOnDestroy(ViewLifecycleOwner);

            // StartWith pushes the current ScannerFrameState, so the frame is coloured at once
            // rather than only after the first change; changes are moved to the main thread
            // because SetFocusColor sets a view property.
            ViewModel
                .OnPropertyChanges(x => x.ScannerFrameState)
                .ObserveOn(MainThread.Scheduler)
                .StartWith(new[] { ViewModel.ScannerFrameState })
                .SafeSubscribe(SetFocusColor, ViewLifecycleOwner);

            // A result closes with the parsed card number, while a manual-entry request closes
            // with an empty string, so the parent tells the two apart by the value it receives.
            ViewModel.CloseAndPassResultBackCommand.SafeSubscribe(FinishWithResult, ViewLifecycleOwner);
            ViewModel.EnterManullyCommand.SafeSubscribe(_ => DoClose(), ViewLifecycleOwner);

            // Must come after the view lookups, since the transitions target _snackLayout and
            // _enterButton.
            BuildAnimationSet();
        }

        /// <inheritdoc />
        protected override void OnClose() => DoClose();

        /// <summary>
        /// The parent is reached through an as-cast; with any other parent the cast yields null and
        /// no result is sent.
        /// </summary>
        private void DoClose() => (ParentFragment as CardScannerDialogFragment)?.SetResult(string.Empty);

        private void SetFocusColor(MessageState snack)
        {
            // Green, Red and Yellow map to their colours; Default and any other state
            // fall back to white.
            var color = snack switch
            {
                MessageState.Green => Color.Green,
                MessageState.Red => Color.Red,
                MessageState.Yellow => Color.Yellow,
                _ => Color.White
            };

            BarcodeView.ViewFinder.FocusColor = color;
        }

        /// <summary>
        /// When result is null, the null-conditional skips ExtractCardNumber and null is passed to
        /// SetResult.
        /// </summary>
        private void FinishWithResult(string result) =>
            (ParentFragment as CardScannerDialogFragment)?.SetResult(result?.ExtractCardNumber());

        /// <inheritdoc />
        public override void BarcodeResult(BarcodeResult result) => OnBarcodeResult(result);

        /// <inheritdoc />
        protected override Task OnBarcodeResult(BarcodeResult result)
        {
            // While a scan is still being processed, later frames are ignored with a completed
            // task, so one card is not handled twice.
            if (ViewModel.IsScanProcessing) return Task.CompletedTask;
            return base.OnBarcodeResult(result);
        }

        /// <inheritdoc />
        protected override void ShowAlert(UserMessage message)
        {
            // Ending running transitions first lets the new one start from the final state of the
            // previous alert instead of overlapping it.
            TransitionManager.EndTransitions(_actionLayout);
            TransitionManager.BeginDelayedTransition(
                _actionLayout,
                message.MessageState == MessageState.Default ? _snackTransitionOut : _snackTransitionIn);

            // A Default message hides the snack and brings back the manual entry button; any other
            // state does the reverse.
            if (message.MessageState == MessageState.Default)
            {
                _snackLayout.Visibility = ViewStates.Gone;
                _enterButton.Visibility = ViewStates.Visible;
                return;
            }

            // Unlisted states reuse the done icon.
            var icon = message.MessageState switch
            {
                MessageState.Green => Resource.Drawable.ic_snack_done,
                MessageState.Red => Resource.Drawable.ic_snack_warning,
                MessageState.Yellow => Resource.Drawable.ic_snack_problem,
                _ => Resource.Drawable.ic_snack_done
            };

            _snackIcon.SetImageResource(icon);
            _snackText.Text = message.Message;
            _snackLayout.Visibility = ViewStates.Visible;
            _enterButton.Visibility = ViewStates.Gone;
        }

        private void BuildAnimationSet()
        {
            // Separate fade and slide instances are inflated for each set because every instance
            // gets its own target; sharing one would apply it to both views.
            var inflater = TransitionInflater.From(Activity);
            var snackFade = inflater.InflateTransition(Resource.Transition.transition_fade);
            var enterButtonSlide = inflater.InflateTransition(Resource.Transition.transition_slide);

            snackFade.AddTarget(_snackLayout);
            enterButtonSlide.AddTarget(_enterButton);

            _snackTransitionIn = new TransitionSet()
                .AddTransition(snackFade)
                .AddTransition(enterButtonSlide);

            var enterButtonFade = inflater.InflateTransition(Resource.Transition.transition_fade);
            var snackSlide = inflater.InflateTransition(Resource.Transition.transition_slide);

            enterButtonFade.AddTarget(_enterButton);
            snackSlide.AddTarget(_snackLayout);

            _snackTransitionOut = new TransitionSet()
                .AddTransition(enterButtonFade)
                .AddTransition(snackSlide);
        }
    }
}
