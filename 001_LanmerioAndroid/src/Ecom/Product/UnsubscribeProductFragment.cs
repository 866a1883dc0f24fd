/*
 * Shows a bottom sheet whose question and button texts come from the view model, and turns the
 * user's answer into the result of a task. Execute hands out that task. A button tap completes it
 * and dismisses the sheet. OnDestroy completes it with No only if no tap has completed it first,
 * so an awaiting caller is released either way.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Products;
using EBind;

namespace Lanmerio.Android.Ecom.Product
{
    /// <summary>
    /// Asks whether to stop the in-stock notices of a product; Execute gives Yes or No, No when
    /// the sheet goes without an answer.
    /// </summary>
    internal class UnsubscribeProductFragment : BaseBottomSheetDialogFragment<UnsubscribeProductViewModel>
    {
        /// <summary>
        /// Created once per fragment, so every Execute call returns the same task. TrySetResult
        /// lets the first answer win and ignores any later ones.
        /// </summary>
        private readonly TaskCompletionSource<AgreeState> _tcs = new();

        public UnsubscribeProductFragment(Func<AndroidX.Fragment.App.Fragment, UnsubscribeProductViewModel> newViewModel) : base(newViewModel) { }

        protected override int LayoutId => Resource.Layout.fragment_unsubscribe_product;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var title = view.FindViewById<TextView>(Resource.Id.unsubscribe_product_title);
            var message = view.FindViewById<TextView>(Resource.Id.unsubscribe_product_message);
            var yesButton = view.FindViewById<Button>(Resource.Id.unsubscribe_product_yes_button);
            var noButton = view.FindViewById<Button>(Resource.Id.unsubscribe_product_no_button);

            title.Text = ViewModel.Title;
            message.Text = ViewModel.Message;
            yesButton.Text = ViewModel.YesButtonText;
            noButton.Text = ViewModel.NoButtonText;

            // The bindings are disposed when the view lifecycle reaches OnDestroy, so each newly
            // created view gets its own click handlers.
            new EBinding
            {
                { yesButton, "Click", () => OnAnswer(AgreeState.Yes) },
                { noButton, "Click", () => OnAnswer(AgreeState.No) }
            }.AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
        }

        public Task<AgreeState> Execute() => _tcs.Task;

        public override void OnDestroy()
        {
            base.OnDestroy();
            // After a Yes tap, the Dismiss in OnAnswer leads here, and TrySetResult leaves the Yes
            // in place because the task is already completed.
            _tcs.TrySetResult(AgreeState.No);
        }

        private void OnAnswer(AgreeState result)
        {
            // The result is set before Dismiss, so the tapped answer is recorded ahead of the No
            // that OnDestroy would set.
            _tcs.TrySetResult(result);
            Dismiss();
        }
    }
}
