/*
 * Asks the user whether to turn on safe entrance. The view model supplies all the texts. "Use"
 * replaces this fragment with the PIN-creation fragment, and "Reject" hands control back to the
 * hosting activity through ISafeEntranceFlowHandler. Back presses are swallowed while the fragment
 * lives, so the user has to choose one of the two. The fragment also implements
 * ISafeEntranceFlowHandler itself, so the PIN fragment can report completion here and the call is
 * passed on to the activity.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Activity;
using AndroidX.AppCompat.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.SafeEntrance.VIewModels;
using Google.Android.Material.Button;

namespace Lanmerio.Android.SafeEntrance;

internal class AskForExtraSafeFragment : BaseFragment<AskForExtraSafeViewModel>, ISafeEntranceFlowHandler
{
    private OnBackPressedCallback _backPressCallback;

    public AskForExtraSafeFragment(Func<AndroidX.Fragment.App.Fragment, AskForExtraSafeViewModel> newViewModel) : base(newViewModel)
    { }

    protected override int LayoutId => Resource.Layout.fragment_ask_for_extra_safe;

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // The empty callback consumes every back press while this fragment is at least created, so
        // the screen cannot be left with back.
        _backPressCallback = RequireActivity().OnBackPressedDispatcher.AddCallback(this, () => { });
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var subtitleTextView = view.FindViewById<TextView>(Resource.Id.subtitle);
        var descriptionTextView = view.FindViewById<TextView>(Resource.Id.description_text_view);
        var gotoSafeEntranceButton = view.FindViewById<MaterialButton>(Resource.Id.useButton);
        var cancelButton = view.FindViewById<AppCompatButton>(Resource.Id.cancelButton);

        descriptionTextView.Text = ViewModel.Description;
        subtitleTextView.Text = ViewModel.Subtitle;
        gotoSafeEntranceButton.Text = ViewModel.UseString;
        cancelButton.Text = ViewModel.Reject;

        // Both commands are observed on the main thread because their handlers run fragment
        // transactions and call into the activity.
        ViewModel.UseCommand
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(_ => GoToSafeEntrance())
            .AutoDispose(ViewLifecycleOwner);

        ViewModel.RejectCommand
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(_ => PassControlToCaller())
            .AutoDispose(ViewLifecycleOwner);

        new EBind.EBinding
        {
            { gotoSafeEntranceButton, nameof(gotoSafeEntranceButton.Click), () => ViewModel.UseClick() },
            { cancelButton, nameof(cancelButton.Click), () => ViewModel.RejectClick() },
        }.AutoDispose(ViewLifecycleOwner);
    }

    private void PassControlToCaller()
    {
        (Activity as ISafeEntranceFlowHandler)?.Handle();
    }

    private void GoToSafeEntrance()
    {
        // The transaction goes on the back stack, so back from the PIN screen can return here. The
        // PIN screen reports completion by calling Handle on its target fragment as an
        // ISafeEntranceFlowHandler.
        Activity.SupportFragmentManager
            .BeginTransaction()
            .Replace<CreatePinCodeFragment>(this, null, 42, containerViewId: Resource.Id.fragment_container)
            .AddToBackStack(null)
            .Commit();
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        if (disposing)
        {
            // Disposing the callback removes it from the activity's back dispatcher.
            _backPressCallback.Dispose();
        }
    }

    #region Handling

    /// <summary>
    /// Explicit implementation used when the PIN screen finishes: it forwards the finish to the
    /// activity exactly as a rejection does.
    /// </summary>
    void ISafeEntranceFlowHandler.Handle()
    {
        PassControlToCaller();
    }

    #endregion Handling
}
