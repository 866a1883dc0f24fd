/*
 * Shows a bottom-sheet dialog whose title, message, hint and button texts come from the view
 * model, and hands the user's choice back to the caller as a task. Clicks on close, yes and no
 * call ViewModel.Reply with Cancel, Yes or No. The view model's OnAnswer stream is observed on the
 * main thread, where it completes the task and dismisses the sheet. Callers show the fragment and
 * await Execute; the task completes once, with the answer or with Cancel if the fragment is
 * destroyed first.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Helpers;
using EBind;
using Google.Android.Material.Button;
using static Lanmerio.Common.Common.AgreeState;

namespace Lanmerio.Android.Ecom.Product {
    internal class AgeGateFragment : BaseBottomSheetDialogFragment<AgeGateViewModel> {
        /// <summary>
        /// Completed only through TrySetResult, so whichever result arrives first is kept and any
        /// later one is ignored.
        /// </summary>
        private readonly TaskCompletionSource<AgreeState> _tcs = new();

        public AgeGateFragment(Func<AndroidX.Fragment.App.Fragment, AgeGateViewModel> newViewModel) : base(newViewModel) { }
        protected override int LayoutId => Resource.Layout.layout_age_gate;
        public override int Theme => Resource.Style.CustomBottomSheetDialogTheme;

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            // The subscription lives for the fragment rather than its view, and runs on the main
            // thread because OnAnswer calls Dismiss.
            ViewModel.OnAnswer
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(OnAnswer)
                .AutoDispose(this, Lifecycle.Event.OnDestroy);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            var title = view.FindViewById<TextView>(Resource.Id.titleTextView)!;
            var close = view.FindViewById<ImageView>(Resource.Id.button_close)!;
            var text = view.FindViewById<TextView>(Resource.Id.messageTextView)!;
            var hint = view.FindViewById<TextView>(Resource.Id.hintTextView)!;
            var yesButton = view.FindViewById<MaterialButton>(Resource.Id.yesButton)!;
            var noButton = view.FindViewById<AppCompatButton>(Resource.Id.noButton)!;

            title.Text = ViewModel.Title;
            text.Text = ViewModel.Message;
            hint.Text = ViewModel.Hint;
            yesButton.Text = ViewModel.YesButtonText;
            noButton.Text = ViewModel.NoButtonText;

            // Bindings follow the view lifecycle, so they are released when the view is destroyed
            // and made again if the view is re-created.
            new EBinding {
                { close, "Click", () => ViewModel.Reply(Cancel) },
                { yesButton, "Click", () => ViewModel.Reply(Yes) },
                { noButton, "Click", () => ViewModel.Reply(No) }
            }
                .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy)
                ;
        }

        /// <summary>
        /// Every call returns the same task, which may already be complete.
        /// </summary>
        public Task<AgreeState> Execute() => _tcs.Task;

        public override void OnDestroy() {
            base.OnDestroy();
            // Destroying without an answer, such as by swipe or back press, resolves the task as
            // Cancel so awaiting callers do not hang.
            _tcs.TrySetResult(Cancel);
        }

        private void OnAnswer(AgreeState result) {
            _tcs.TrySetResult(result);
            // The result is set before Dismiss so the answer wins over the Cancel set in
            // OnDestroy.
            Dismiss();
        }
    }
}
