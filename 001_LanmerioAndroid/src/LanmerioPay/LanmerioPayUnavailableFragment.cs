/*
 * Full-screen bottom-sheet dialog that tells the user LanmerioPay is unavailable, with its title
 * and button text taken from the view model. Both the close icon and the OK button call
 * ViewModel.Close, and its CloseCommand dismisses the dialog. Execute returns a task that
 * completes when the fragment is destroyed, so a caller can await the end of the dialog.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LanmerioPay.ViewModels;
using EBind;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Google.Android.Material.Button;

namespace Lanmerio.Android.LanmerioPay;

internal class LanmerioPayUnavailableFragment : BaseBottomSheetDialogFragment<LanmerioPayUnavailableViewModel>
{
	/// <summary>
	/// Completed in OnDestroy; TrySetResult keeps a second completion from throwing.
	/// </summary>
	private readonly TaskCompletionSource<Unit> _tcs = new();

    public LanmerioPayUnavailableFragment(Func<AndroidX.Fragment.App.Fragment, LanmerioPayUnavailableViewModel> newViewModel) : base(newViewModel)
	{
    }

    protected override int LayoutId => Resource.Layout.fragment_lanmerio_pay_unavailable;
    
    public override int Theme => Resource.Style.MyFullScreenDialog;

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        
        var title = view.FindViewById<TextView>(Resource.Id.title);
        var closeIcon = view.FindViewById<ImageView>(Resource.Id.btn_close);
        var closeButton = view.FindViewById<MaterialButton>(Resource.Id.button_ok);

        title.Text = ViewModel.Title;
        closeButton.Text = ViewModel.ButtonName;
        
        new EBinding()
            .Add(closeIcon, nameof(closeIcon.Click), ViewModel.Close)
            .Add(closeButton, nameof(closeButton.Click), ViewModel.Close)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // The subscription is tied to the view lifecycle, so it dismisses the dialog only while
        // the view exists.
        ViewModel.CloseCommand.SafeSubscribe( _=> Dismiss(), ViewLifecycleOwner);
    }
    
    public override void OnDestroy()
    {
        base.OnDestroy();
        _tcs.TrySetResult(Unit.Default);
    }

    public Task<Unit> Execute()
	{
		return _tcs.Task;
    }
}
