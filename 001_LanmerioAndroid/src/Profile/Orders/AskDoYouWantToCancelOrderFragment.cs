/*
 * Shows a bottom-sheet dialog asking whether to cancel an order and hands the user's answer back
 * to the caller as a task. The caller awaits the task from Execute; a click on the back area, the
 * proceed button or the cancel button completes it with NotDecided, Yes or No and dismisses the
 * dialog. If the dialog is destroyed before any click, OnDestroy completes it with NotDecided.
 * Only the first result set on the shared completion source counts.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using Lanmerio.Android.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Profile.Orders;
using EBind;

namespace Lanmerio.Android.Profile.Orders;

internal sealed class AskDoYouWantToCancelOrderFragment : BaseBottomSheetDialogFragment<AskDoYouWantToCancelOrderViewModel>
{
    /// <summary>
    /// Can complete only once: TrySetResult calls after the first are ignored, so whichever of a
    /// click or destruction happens first decides the answer.
    /// </summary>
    private readonly TaskCompletionSource<AgreeState> _tcs = new();

    public AskDoYouWantToCancelOrderFragment(
        Func<AskDoYouWantToCancelOrderViewModel> newViewModel)
        : base(_ => newViewModel())
    {
    }

    protected override int LayoutId => Resource.Layout.fragment_ask_do_you_want_to_cancel_order;

    public override int Theme => Resource.Style.AppBottomSheetDialogTheme;

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var screenTitleTextView = view.FindViewById<TextView>(Resource.Id.text_view_ask_do_you_want_to_cancel_order_screen_title);
        var backFromDialogView = view.FindViewById<View>(Resource.Id.view_ask_do_you_want_to_cancel_order_back);
        var cancelButton = view.FindViewById<Button>(Resource.Id.button_ask_do_you_want_to_cancel_order_cancel);
        var proceedButton = view.FindViewById<Button>(Resource.Id.button_ask_do_you_want_to_cancel_order_proceed);

        screenTitleTextView.Text = ViewModel.ScreenTitle;
        cancelButton.Text = ViewModel.CancelButtonText;
        proceedButton.Text = ViewModel.ProceedButtonText;

        var binding = new EBinding();
        binding.Add(backFromDialogView, nameof(backFromDialogView.Click), () => OnAnswer(AgreeState.NotDecided));
        binding.Add(proceedButton, nameof(proceedButton.Click), () => OnAnswer(AgreeState.Yes));
        binding.Add(cancelButton, nameof(cancelButton.Click), () => OnAnswer(AgreeState.No));
        
        binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// Returns the same task on every call, so it can be awaited before or after the dialog is
    /// shown.
    /// </summary>
    public Task<AgreeState> Execute()
    {
        return _tcs.Task;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
            
        // Lets awaiting callers resume with NotDecided when the dialog goes away without a button
        // click. It has no effect if a click already set the result.
        _tcs.TrySetResult(AgreeState.NotDecided);
    }

    private void OnAnswer(AgreeState result)
    {
        // The result is set before Dismiss, so the clicked answer is already recorded when
        // OnDestroy later tries NotDecided.
        _tcs.TrySetResult(result);
        Dismiss();
    }
}
