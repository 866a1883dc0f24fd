/*
 * Base fragment for barcode scanning screens. Subclasses supply the view model and the barcode
 * formats. On view creation it finds the scanner view, the focus rectangle and the header texts.
 * It sets the decoder before starting the scan and keeps the scan area matched to the focus
 * rectangle's layout. The view model's ScannerAnalysisEnabled then starts or stops scanning.
 * Decoded text goes to the view model, and back presses and the cancel button close the screen.
 * The screen stays on from OnStart to OnStop, and the camera follows OnResume and OnPause.
 */
namespace Lanmerio.Android.Common.Scanner;

using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Threading.Tasks;
using global::Android.Graphics;
using global::Android.OS;
using global::Android.Views;
using global::Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Ecom.PriceChecker;
using Lanmerio.Common.Base;
using Lanmerio.Common.BarcodeScanner;
using Lanmerio.Common.Ecom.PriceChecker;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Com.Google.Zxing;
using Com.Journeyapps.Barcodescanner;

internal abstract class OldBaseScannerFragment<T> : BaseFragment<T>, IBarcodeCallback where T : ScreenViewModel, IScannerViewModel
{

    private const string LogcatTag = "ScannerFragment";
    private ImageView _cancelButton;

    protected OldBaseScannerFragment(Func<Fragment, T> newViewModel) : base(newViewModel)
    {
    }

    protected abstract BarcodeFormat[] Formats { get; }

    protected LanmerioBarcodeView? BarcodeView { get; private set; }
	protected TextView? HeaderTextView { get; private set; }
    protected TextView? SubHeaderTextView { get; private set; }
    protected View? FocusView { get; private set; }
    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Registering with the fragment as owner ties the back handler to this fragment's
        // lifecycle.
        RequireActivity().OnBackPressedDispatcher.AddCallback(this, OnBack);
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
		FocusView = view.FindViewById(Resource.Id.vAdditionalSearchRectEOTP);
        
		BarcodeView = view.FindViewById<LanmerioBarcodeView>(Resource.Id.barcodeScannerView);
        // The handler detaches itself through RemoveLayoutChangeHandler when the view lifecycle
        // reaches OnDestroy, so it is not called after the view is gone.
        FocusView.LayoutChange += new EBind.DisposableDelegate<EventHandler<View.LayoutChangeEventArgs>>(
                OnLayoutChange,
                RemoveLayoutChangeHandler)
            .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);

        HeaderTextView = view.FindViewById<TextView>(Resource.Id.tvBarcodeScannerTitle);
		SubHeaderTextView = view.FindViewById<TextView>(Resource.Id.tvEOTPSubHeader);

        _cancelButton = view.FindViewById<ImageView>(Resource.Id.bSupportCancel);
        
        new EBind.EBinding()
            .Add(_cancelButton!, nameof(View.Click), OnClose)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
        // The decoder factory must be set before Start so that only the subclass's formats are
        // decoded.
        BarcodeView.SetDecoderFactory(new DefaultDecoderFactory(Formats));

		BarcodeView.Start(this);
		
		// StartWith pushes the current value at once, so a scanner that is disabled at creation is
		// stopped right after the Start above.
		ViewModel.OnPropertyChanges(p => p.ScannerAnalysisEnabled)
			.StartWith(ViewModel.ScannerAnalysisEnabled)
			.ObserveOn(MainThread.Scheduler)
			.Subscribe(SetScannerState)
			.AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
    }

    protected virtual void OnBack()
    {
        OnClose();
    }
    
    public override void OnResume()
    {
        base.OnResume();
        BarcodeView?.Resume();
    }

    public override void OnPause()
    {
        base.OnPause();
        BarcodeView?.Pause();
    }

	public override void OnStart()
    {
        base.OnStart();

        if (Activity is AppCompatActivity activity && activity.Window != null)
        {
            activity.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
        }
    }

    public override void OnStop()
    {
        base.OnStop();

        if (Activity is AppCompatActivity activity)
        {
            activity.Window?.ClearFlags(WindowManagerFlags.KeepScreenOn);
        }
    }



	protected virtual Task OnBarcodeResult(BarcodeResult? result)
	{
		
		// A null result is ignored, and only the text reaches the view model.
		if (result != null)
		{
			ViewModel.OnBarcodeResult(result.Text);
		}

		return Task.CompletedTask;
	}

    /// <summary>
    /// The callback from the barcode view is async void, so the overridable Task-returning
    /// OnBarcodeResult is where subclasses can await work.
    /// </summary>
    public virtual async void BarcodeResult(BarcodeResult result)
    {
        await OnBarcodeResult(result);
    }

    private void OnLayoutChange(object? s, View.LayoutChangeEventArgs e)
    {
        OnLayoutChange(e);
    }

    private void RemoveLayoutChangeHandler(EventHandler<View.LayoutChangeEventArgs> handler)
    {
        FocusView!.LayoutChange -= handler;
    }

    /// <summary>
    /// The event carries the focus view's new bounds relative to its parent, and those bounds
    /// become the scanning area.
    /// </summary>
    private void OnLayoutChange(View.LayoutChangeEventArgs args)
    {
        var rect = new Rect(args.Left, args.Top, args.Right, args.Bottom);
        BarcodeView?.SetRect(rect);
    }
    
    protected virtual void OnTorch()
    {
        BarcodeView?.ToggleTorch();
    }

    /// <summary>
    /// The IsAdded check avoids using ParentFragmentManager when the fragment is detached. Passing
    /// a null name with the inclusive flag pops every back stack entry.
    /// </summary>
    protected virtual void OnClose()
    {
        if (IsAdded)
        {
            ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
        }
    }

    protected virtual void ShowAlert(UserMessage message)
    {
        var dialogSupport = new AndroidX.AppCompat.App.AlertDialog.Builder(Context);
        var alert = dialogSupport.SetTitle(message.Title);
        alert.SetMessage(message.Message);
        alert.SetPositiveButton("OK", (_, _) => ViewModel.OnDialogErrorOkClicked());
        // The dialog cannot be dismissed by back or outside taps, so it always closes through OK
        // and the view model's OnDialogErrorOkClicked.
        alert.SetCancelable(false);
        alert.Show()!.SetCanceledOnTouchOutside(false);
    }

    /// <summary>
    /// Runs on the main thread from the subscription in OnViewCreated, starting or stopping
    /// decoding with this fragment as the callback.
    /// </summary>
    protected void SetScannerState(bool isEnabled)
    {
        if (isEnabled)
        {
            BarcodeView.Start(this);
        }
        else
        {
            BarcodeView.Stop();
        }
    }
}
