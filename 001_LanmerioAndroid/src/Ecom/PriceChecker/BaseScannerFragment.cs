/*
 * Base for barcode scanning screens. Once the view exists, it finds the scanner, focus and header
 * views, limits decoding to the subclass's Formats, and starts scanning with itself as the
 * callback. Each result goes through BarcodeResult to OnBarcodeResult and on to the view model,
 * and the view model's ScannerAnalysisEnabled property starts or stops the scanner. The camera
 * follows Resume and Pause, and the screen stays on between OnStart and OnStop. Subscriptions made
 * in OnViewCreated are disposed when the view is destroyed.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Lifecycle;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.Scanner;
using Lanmerio.Common.Base;
using Lanmerio.Common.BarcodeScanner;
using Lanmerio.Common.Ecom.PriceChecker;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using EBind;
using Com.Google.Zxing;
using Com.Journeyapps.Barcodescanner;

namespace Lanmerio.Android.Ecom.PriceChecker;

internal abstract class BaseScannerFragment<T> : BaseFragment<T>, IBarcodeCallback
    where T : ScreenViewModel, IScannerViewModel
{
    const string LogcatTag = "ScannerFragment";

    private ImageView _cancelButton = null!;

    protected abstract BarcodeFormat[] Formats { get; }

    protected LanmerioBarcodeView BarcodeView { get; private set; } = null!;
    protected TextView HeaderTextView { get; private set; } = null!;
    protected TextView SubHeaderTextView { get; private set; } = null!;
    protected View FocusView { get; private set; } = null!;

    protected BaseScannerFragment(Func<Fragment, T> newViewModel)
        : base(newViewModel)
    {
    }

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // With this fragment as lifecycle owner, the back callback acts only while the fragment is
        // started, and it sends back presses to the overridable OnBack.
        RequireActivity().OnBackPressedDispatcher.AddCallback(this, OnBack);
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        FocusView = view.FindViewById(Resource.Id.focusView)!;
        BarcodeView = view.FindViewById<LanmerioBarcodeView>(Resource.Id.barcodeLanmerio)!;
        // The scan area follows the focus view's bounds. The handler is wrapped with its own
        // removal so it is detached when the view is destroyed.
        FocusView.LayoutChange += new DisposableDelegate<EventHandler<View.LayoutChangeEventArgs>>(
            (_, e) => OnLayoutChange(e),
            h => FocusView.LayoutChange -= h).AutoDispose(
            ViewLifecycleOwner,
            Lifecycle.Event.OnDestroy);

        HeaderTextView = view.FindViewById<TextView>(Resource.Id.headerTextView)!;
        SubHeaderTextView = view.FindViewById<TextView>(Resource.Id.subheaderTextView)!;

        _cancelButton = view.FindViewById<ImageView>(Resource.Id.cancelButton)!;
        var eBinding = new EBinding();
        eBinding.Add(_cancelButton, nameof(_cancelButton.Click), OnClose);
        eBinding.AutoDisposeOnDestroy(ViewLifecycleOwner);

        // The decoder factory is set before Start so that only the subclass's Formats are decoded.
        BarcodeView.SetDecoderFactory(new DefaultDecoderFactory(Formats));
        BarcodeView.Start(this);

        // StartWith sends the current value, so the scanner state applies at once rather than on
        // the next change. ObserveOn moves the calls onto the main thread, where the view can be
        // touched.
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
        BarcodeView.Resume();
    }

    public override void OnPause()
    {
        base.OnPause();
        BarcodeView.Pause();
    }

    public override void OnStart()
    {
        base.OnStart();

        if (Activity is AppCompatActivity { Window: not null } a)
        {
            a.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
        }
    }

    public override void OnStop()
    {
        base.OnStop();
        (Activity as AppCompatActivity)?.Window?.ClearFlags(WindowManagerFlags.KeepScreenOn);
    }

    /// <summary>
    /// A null result is ignored and only a completed task is returned.
    /// </summary>
    protected virtual Task OnBarcodeResult(BarcodeResult? result)
    {
        if (result is not null)
        {
            ViewModel.OnBarcodeResult(result.Text);
        }
        
        return Task.CompletedTask;
    }

    private void OnLayoutChange(View.LayoutChangeEventArgs args)
    {
        // The rect takes the focus view's new bounds, for example left 0, top 100, right 500,
        // bottom 600.
        var rect = new Rect(args.Left, args.Top, args.Right, args.Bottom);
        BarcodeView.SetRect(rect);
    }

    protected virtual void OnTorch()
    {
        BarcodeView.ToggleTorch();
    }

    protected virtual void OnClose()
    {
        // The IsAdded check skips the pop when the fragment is no longer attached to a manager.
        if (IsAdded)
        {
            ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
        }
    }

    protected virtual void ShowAlert(UserMessage message)
    {
        // Cancelling and outside touches are disabled, so the dialog closes only through OK, which
        // always reports back to the view model.
        new AndroidX.AppCompat.App.AlertDialog.Builder(Context)
            !.SetTitle(message.Title)
            .SetMessage(message.Message)
            .SetPositiveButton("OK", (_, _) => ViewModel.OnDialogErrorOkClicked())
            .SetCancelable(false)
            .Show()
            .SetCanceledOnTouchOutside(false);
    }

    /// <summary>
    /// Set scanner state.
    /// </summary>
    /// <param name="isEnabled">Enabled scanner state</param>
    protected void SetScannerState(bool isEnabled)
    {
        // Enabling restarts decoding with this fragment as the callback; disabling stops the
        // scanner.
        if (isEnabled)
        {
            BarcodeView.Start(this);
            return;
        }

        BarcodeView.Stop();
    }

    /// <summary>
    /// The callback returns void, so it awaits the overridable task-returning handler, which lets
    /// subclasses do asynchronous work per result.
    /// </summary>
    public virtual async void BarcodeResult(BarcodeResult? result)
    {
        await OnBarcodeResult(result);
    }
}
