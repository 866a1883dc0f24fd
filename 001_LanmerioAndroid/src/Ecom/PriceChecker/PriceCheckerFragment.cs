/*
 * Runs a barcode price-check screen on top of a camera scanner. It binds its views to
 * PriceCheckerViewModel and shows either the camera layout or a no-camera layout, depending on
 * camera permission. It answers the view model's command streams by navigating, toggling a
 * progress overlay and a warning view, or opening one of two bottom sheets: a product summary or
 * manual barcode entry. Every subscription and binding is tied to ViewLifecycleOwner. Open entry
 * sheets are counted through lifecycle events so the scanner stays paused until the last one is
 * destroyed; the product sheet instead resumes analysis through its OnClose callback.
 */
using System;
using System.Reactive.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.DynamicFeedback;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.PriceChecker;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Android.Controls;
using Com.Google.Zxing;
using EBind;
using Google.Android.Material.BottomSheet;
using AppInfo = Microsoft.Maui.ApplicationModel.AppInfo;

namespace Lanmerio.Android.Ecom.PriceChecker;

[Register("lanmerio.Android.Ecom.PriceCheckerFragment")]
internal class PriceCheckerFragment : BaseScannerFragment<PriceCheckerViewModel>, ILifecycleEventObserver
{
    /// <summary>
    /// Number of barcode-entry sheets created but not yet destroyed. Only OnStateChanged changes
    /// it, and the scanner is re-enabled when it falls back to zero.
    /// </summary>
    private int _shownPopupsCount;
    /// <summary>
    /// Back-stack entry name used when the address screen is pushed over this fragment.
    /// </summary>
    public const string NavTag = "PriceChecker";

    protected override int LayoutId => Resource.Layout.price_checker_fragment;
    /// <summary>
    /// Expression-bodied, so the view model's barcode types are converted again on every read.
    /// </summary>
    protected override BarcodeFormat[] Formats => Utils.Convert(ViewModel.PossibleBarcodeTypes);

    public PriceCheckerFragment(Func<Fragment, PriceCheckerViewModel> newViewModel) : base(newViewModel)
    {
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        var cameraLayout = view.FindViewById<CoordinatorLayout>(Resource.Id.camera_layout);
        var backButton = view.FindViewById<ImageView>(Resource.Id.back_button);
        var progressLayout = view.FindViewById<FrameLayout>(Resource.Id.progress_layout);
        var flashButton = view.FindViewById<ImageView>(Resource.Id.flash_button);
        var enterButton = view.FindViewById<Button>(Resource.Id.enter_button);
        var headerTextView = view.FindViewById<TextView>(Resource.Id.header_text_view);
        var warningView = view.FindViewById<SnackView>(Resource.Id.warning_view);

        // Initial torch icon only; the binding below replaces it whenever FlashEnabled changes.
        flashButton.SetImageResource(Resource.Drawable.ic_low_light);
        headerTextView.Text = ViewModel.ScanPromptText;
        // The warning starts hidden and is later toggled only by ShowErrorCommand,
        // HideErrorCommand and ShowProductCommand.
        warningView.Visibility = ViewStates.Gone;
        warningView.Text = ViewModel.ScanErrorText;

        var noCameraLayout = view.FindViewById<ConstraintLayout>(Resource.Id.no_camera_layout);
        var closeButton = view.FindViewById<ImageView>(Resource.Id.close_button);
        var noCameraHeaderTextView = view.FindViewById<TextView>(Resource.Id.no_camera_header_text_view);
        var cameraImageView = view.FindViewById<ImageView>(Resource.Id.camera_icon_image_view);
        var noCameraTitleTextView = view.FindViewById<TextView>(Resource.Id.no_camera_title_text_view);
        var noCameraSubtitleText = view.FindViewById<TextView>(Resource.Id.no_camera_subtitle_text_view);
        var noCameraSettingsText = view.FindViewById<TextView>(Resource.Id.no_camera_settings_text_view);
        var enterCodeButton = view.FindViewById<Button>(Resource.Id.enter_barcode_button);
        noCameraTitleTextView.Text = ViewModel.NoCameraTitle;
        noCameraSubtitleText.Text = ViewModel.NoCameraSubtitle;
        noCameraSettingsText.Text = ViewModel.NoCameraSettings;
        enterCodeButton.Text = ViewModel.EnterBarcodeButton;

        // Entries written as "view property == view model property" push view-model values into
        // the views, and the { view, "Click", handler } entries attach click handlers. The two
        // permission lines use opposite conditions, so only one of the camera and no-camera
        // layouts is visible at a time.
        var mainBinding = new EBinding
        {
            () => noCameraLayout.Visibility == Converter.BoolToVisible(!ViewModel.HasCameraPermissions),
            () => cameraLayout.Visibility == Converter.BoolToVisible(ViewModel.HasCameraPermissions),
            () => HeaderTextView.Text == ViewModel.AddressTopTitle,
            () => flashButton.SetImageResource(ViewModel.FlashEnabled ? Resource.Drawable.ic_low_light : Resource.Drawable.ic_low_light_off),
            () => enterButton.Text == ViewModel.EnterBarcodeButton,
            { HeaderTextView, "Click", () => { ViewModel.OnAddressClicked(); } },
            { backButton, "Click", () => { ViewModel.OnAddressClicked(); } },
            { flashButton, "Click", OnTorch },
            { enterButton, "Click", ViewModel.OnAddManualClicked },

            () => noCameraHeaderTextView.Text == ViewModel.AddressTopTitle,
            { noCameraHeaderTextView, "Click", () => { ViewModel.OnAddressClicked(); } },
            { cameraImageView, "Click", () => { ViewModel.OnAddressClicked(); } },
            { noCameraSettingsText, "Click", AppInfo.ShowSettingsUI },
            { closeButton, "Click", () =>
                {
                    OnClose();
                }
            },
            { enterCodeButton, "Click", ViewModel.OnAddManualClicked },
        };

        // Disposing with the view lifecycle stops the bindings from touching views after
        // OnDestroyView.
        mainBinding.AutoDisposeOnDestroy(ViewLifecycleOwner);

        // ObserveOn moves handling to the main thread because the handler creates and shows a
        // fragment.
        ViewModel
            .ShowManualAddingCommand
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(ShowBarcodeEnter)
            .AutoDispose(ViewLifecycleOwner);
        // The emitted value is ignored; popping the back stack removes this screen.
        ViewModel
            .CancelPriceCheckerCommand
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(setTrue => ParentFragmentManager.PopBackStack())
            .AutoDispose(ViewLifecycleOwner);
        // The warning is hidden first so a stale scan error does not remain visible behind the
        // product sheet.
        ViewModel
            .ShowProductCommand
            .SafeSubscribe(product =>
            {
                warningView.Visibility = ViewStates.Gone;
                OpenProductDetailsMini(new PriceCheckerProductViewModel.Parameter(product));
            }, ViewLifecycleOwner);

        // StartWith emits the current value at once, so the overlay is correct before the first
        // property change arrives.
        ViewModel
            .OnPropertyChanges(x => x.ThrobberEnabled)
            .ObserveOn(MainThread.Scheduler)
            .StartWith(ViewModel.ThrobberEnabled)
            .Subscribe(enabled => progressLayout.Visibility = Converter.BoolToVisible(enabled))
            .AutoDispose(ViewLifecycleOwner);
        ViewModel
            .OpenAddressCommand
            .SafeSubscribe(a => { OpenAddress(new PriceCheckerAddressViewModel.Parameter(false)); }, ViewLifecycleOwner);

        ViewModel.ShowErrorCommand.SafeSubscribe(a => { warningView.Visibility = ViewStates.Visible; }, ViewLifecycleOwner);
        ViewModel.HideErrorCommand.SafeSubscribe(a => { warningView.Visibility = ViewStates.Gone; }, ViewLifecycleOwner);
    }
    
    /// <summary>
    /// Replaces this fragment and records the transaction under NavTag, so Back returns to the
    /// scanner.
    /// </summary>
    private void OpenAddress(PriceCheckerAddressViewModel.Parameter parameter)
    {
        ParentFragmentManager.BeginTransaction().Replace<PriceCheckerAddressFragment>(this, parameter.ToNavBundle()).AddToBackStack(NavTag).Commit();
    }

    private void OpenProductDetails(ProductDetailsViewModel.Parameter parameter)
    {
        // Added to the back stack with no name.
        ParentFragmentManager.BeginTransaction().Replace<ProductDetailsFragment>(this, parameter.ToNavBundle()).AddToBackStack(null).Commit();
    }
    
    private void OpenProductDetailsMini(PriceCheckerProductViewModel.Parameter parameter)
    {
        ShowProductFragmentFragment(nameof(PriceCheckerProductPopupFragment), typeof(PriceCheckerProductPopupFragment), parameter);
    }
    
    /// <summary>
    /// Reuses an existing sheet with the same tag, so repeated emissions never stack sheets; in
    /// that case the new parameter is ignored. The fragment is created through the activity's
    /// FragmentFactory from the Java class name, and the type argument must be
    /// PriceCheckerProductPopupFragment or a subclass, or the cast throws.
    /// </summary>
    private BottomSheetDialogFragment ShowProductFragmentFragment(string tag, Type type, PriceCheckerProductViewModel.Parameter parameter)
    {
        if (ChildFragmentManager.FindFragmentByTag(tag) is not PriceCheckerProductPopupFragment dialogFragment)
        {
            var javaClass = Java.Lang.Class.FromType(type);
            dialogFragment = (PriceCheckerProductPopupFragment)(Activity?.SupportFragmentManager!.FragmentFactory!.Instantiate(javaClass.ClassLoader!, javaClass.Name))!;
            dialogFragment.ShowProductDetails = OpenProductDetails;
            // When the sheet closes, the view model restarts scanning; this sheet is not counted
            // in _shownPopupsCount.
            dialogFragment.OnClose = ViewModel.RestartScannerAnalysis;
            dialogFragment.Arguments = parameter.ToNavBundle();
            dialogFragment.Show(ChildFragmentManager, tag);
        }

        return dialogFragment;
    }
    
    /// <summary>
    /// The Unit argument only matches the command's signal type and is not used.
    /// </summary>
    private void ShowBarcodeEnter(System.Reactive.Unit a)
    {
        ShowEnterBarcodeFragment(nameof(PriceCheckerEnterBarcodeFragment), typeof(PriceCheckerEnterBarcodeFragment));
    }
    
    /// <summary>
    /// Follows the same find-or-create pattern as ShowProductFragmentFragment, but registers this
    /// fragment as a lifecycle observer so the sheet's creation and destruction pause and resume
    /// the scanner.
    /// </summary>
    private BottomSheetDialogFragment ShowEnterBarcodeFragment(string tag, Type type)
    {
        if (ChildFragmentManager.FindFragmentByTag(tag) is not PriceCheckerEnterBarcodeFragment dialogFragment)
        {
            var javaClass = Java.Lang.Class.FromType(type);
            dialogFragment = (PriceCheckerEnterBarcodeFragment)(Activity?.SupportFragmentManager!.FragmentFactory!.Instantiate(javaClass.ClassLoader!, javaClass.Name))!;
            dialogFragment.OpenProductDetailsAction = OpenProductDetails;
            dialogFragment.Lifecycle.AddObserver(this);
            dialogFragment.Show(ChildFragmentManager, tag);
        }

        return dialogFragment;
    }
    
    /// <summary>
    /// OnCreate raises the count and stops scanning; OnDestroy lowers it, resumes scanning only at
    /// zero, and unregisters. For example, with two sheets alive the count is 2; destroying one
    /// leaves 1 and the scanner off, and destroying the second gives 0 and turns it back on.
    /// </summary>
    public void OnStateChanged(ILifecycleOwner owner, Lifecycle.Event @event)
    {
        if (@event == Lifecycle.Event.OnCreate)
        {
            _shownPopupsCount++;
            SetScannerState(false);
        }
        else if (@event == Lifecycle.Event.OnDestroy)
        {
            _shownPopupsCount--;

            if (_shownPopupsCount == 0)
            {
                SetScannerState(true);
            }
            
            // Unregistering drops the observer from the destroyed sheet's lifecycle so it receives
            // no further events.
            owner.Lifecycle!.RemoveObserver(this);
        }
    }

    /// <summary>
    /// After the base class toggles the torch, the actual torch state is copied into the view model
    /// so the bound icon follows it.
    /// </summary>
    protected override void OnTorch()
    {
        base.OnTorch();
        ViewModel.FlashEnabled = BarcodeView.TorchEnabled;
    }
}
