/*
 * A bottom sheet that asks whether to change the receive method; its caller awaits Execute for the
 * answer. The texts come from a view model built from the fragment's navigation parameter. The
 * buttons hand Yes or No to the view model, and the answer it emits through OnAnswer completes the
 * task and dismisses the sheet. If the fragment is destroyed first, the task completes with No.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Helpers;
using EBind;

namespace Lanmerio.Android.Ecom.AddressStoreSelection
{
    /// <summary>
    /// Asks whether to switch to another receive method; Execute gives the answer, No when the
    /// sheet goes without one.
    /// </summary>
    internal class AskDeliveryMethodFragment : BaseBottomSheetDialogFragment<AskDeliveryTypeViewModel>
    {
        /// <summary>
        /// One per fragment instance. Only its first result counts, because later TrySetResult
        /// calls do nothing.
        /// </summary>
        private readonly TaskCompletionSource<AgreeState> _tcs = new();

        public AskDeliveryMethodFragment(Func<AskDeliveryTypeViewModel.Parameter, AskDeliveryTypeViewModel> newViewModel)
            : base(fragment => newViewModel(fragment.RequireNavParam<AskDeliveryTypeViewModel.Parameter>())) { }

        protected override int LayoutId => Resource.Layout.fragment_ask_delivery_method;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Observed on the main thread because OnAnswer dismisses the sheet. The subscription
            // lasts until the fragment itself, not just its view, is destroyed.
            ViewModel.OnAnswer
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(OnAnswer)
                .AutoDispose(this, Lifecycle.Event.OnDestroy);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var title = view.FindViewById<TextView>(Resource.Id.ask_delivery_method_title);
            var message = view.FindViewById<TextView>(Resource.Id.ask_delivery_method_message);
            var aboutUpdateCart = view.FindViewById<TextView>(Resource.Id.ask_delivery_method_about_update_cart);
            var yesButton = view.FindViewById<Button>(Resource.Id.ask_delivery_method_yes_button);
            var noButton = view.FindViewById<Button>(Resource.Id.ask_delivery_method_no_button);

            aboutUpdateCart.Text = ViewModel.AboutUpdateCartText;
            yesButton.Text = ViewModel.YesButtonText;
            noButton.Text = ViewModel.NoButtonText;

            new EBinding
            {
                () => title.Text == ViewModel.Title,
                () => SetMessage(message, ViewModel.Message, ViewModel.BoldMessageStartEnd),
                () => aboutUpdateCart.Visibility == Converter.BoolToVisible(ViewModel.IsAboutUpdateCartVisible),
                { yesButton, "Click", () => ViewModel.Reply(AgreeState.Yes) },
                { noButton, "Click", () => ViewModel.Reply(AgreeState.No) }
            }.AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
        }

        public Task<AgreeState> Execute() => _tcs.Task;

        public override void OnDestroy()
        {
            base.OnDestroy();
            // After an answer this does nothing; otherwise a sheet that closes without an answer
            // gives the caller No.
            _tcs.TrySetResult(AgreeState.No);
        }

        /// <summary>
        /// The part of the message between the given bounds is bold.
        /// </summary>
        private static void SetMessage(TextView message, string text, (int Start, int End) bold)
        {
            // A null message becomes empty. Bold is set only for a non-empty range that ends
            // within the text: in a 17-character message, (10, 16) bolds characters 10 to 15,
            // while (0, 0) or (10, 20) leaves the text plain. ExclusiveExclusive keeps text
            // inserted at the range edges from turning bold.
            var spannable = new SpannableString(text ?? string.Empty);
            if (bold.End > bold.Start && bold.End <= spannable.Length())
                spannable.SetSpan(new StyleSpan(global::Android.Graphics.TypefaceStyle.Bold), bold.Start, bold.End, SpanTypes.ExclusiveExclusive);
            message.TextFormatted = spannable;
        }

        private void OnAnswer(AgreeState result)
        {
            _tcs.TrySetResult(result);
            Dismiss();
        }
    }
}
