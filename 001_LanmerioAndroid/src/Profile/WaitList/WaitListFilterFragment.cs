/*
 * Shows a bottom sheet with a switch for limiting the list to active products and returns the
 * choice through a task that callers get from Execute. The task completes once: apply yields the
 * switch state, close yields the view model's current OnlyActive value, and any other teardown
 * falls back to that same value in OnDestroy.
 */
using System;
using System.Threading.Tasks;
using EBind;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Profile.WaitList;
using Lanmerio.Common.Extensions;
using Google.Android.Material.Button;
using AndroidX.Lifecycle;

namespace Lanmerio.Android.Profile.WaitList;

class WaitListFilterFragment : BaseBottomSheetDialogFragment<WaitListFilterViewModel>
{
    /// <summary>
    /// Completed at most once, because later TrySetResult calls are ignored, so whichever of
    /// OnAnswer or OnDestroy runs first decides the result.
    /// </summary>
    private readonly TaskCompletionSource<bool> _tcs = new();

    public WaitListFilterFragment(Func<Fragment, WaitListFilterViewModel> newViewModel) : base(newViewModel){}

    protected override int LayoutId => Resource.Layout.Fragment_Profile_WaitList_Filter;

    public override int Theme => Resource.Style.BottomSheetDialogTheme;

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var labelView = view.RequireView<TextView>(Resource.Id.labelView);
        var closeView = view.RequireView<ImageView>(Resource.Id.closeView);
        var hintView = view.RequireView<TextView>(Resource.Id.hintView);
        var applyButton = view.RequireView<MaterialButton>(Resource.Id.applyButton);
        var switchActiveProducts = view.RequireView<Switch>(Resource.Id.switchActiveProducts);
        var switchTextView = view.RequireView<TextView>(Resource.Id.switchTextView);

        labelView.Text = ViewModel.Title;
        hintView.Text = ViewModel.Message;
        applyButton.Text = ViewModel.ApplyButtonText;
        switchTextView.Text = ViewModel.SwitchText;

        new EBinding()
            .Add(() => switchActiveProducts.Checked == ViewModel.OnlyActive)
            .Add(closeView, nameof(closeView.Click), () => OnAnswer(ViewModel.OnlyActive))
            .Add(applyButton, nameof(applyButton.Click), () => OnAnswer(switchActiveProducts.Checked))
            .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
    }

    public Task<bool> Execute()
    {
        return _tcs.Task;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Covers any destruction that did not go through OnAnswer, so an awaiting caller still
        // gets a result; after OnAnswer this does nothing.
        _tcs.TrySetResult(ViewModel.OnlyActive);
    }

    private void OnAnswer(bool activeProducts)
    {
        // The result is set before Dismiss so that the OnDestroy fallback cannot replace it.
        _tcs.TrySetResult(activeProducts); 
        Dismiss();
    }
}
