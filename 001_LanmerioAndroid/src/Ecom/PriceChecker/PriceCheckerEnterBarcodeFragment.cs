/*
 * Runs a bottom-sheet dialog where the user types a barcode, passes each edit to the view model,
 * and mirrors the view model's title, hint, button state and visual state through EBind bindings.
 * View model commands drive the dialog: the dismiss command closes it, the error command reveals
 * the warning snack, and the show-product command opens a product popup as a child fragment. When
 * that popup asks for full product details, this dialog dismisses itself and passes the parameter
 * to OpenProductDetailsAction, which the host sets. Views are looked up in OnViewCreated, and
 * every subscription and binding is tied to the view lifecycle.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Lifecycle;
using AndroidX.Transitions;
using Lanmerio.Android.Base;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.PriceChecker;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Helpers;
using EBind;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.TextField;
using Java.Lang;

namespace Lanmerio.Android.Ecom.PriceChecker;

internal class PriceCheckerEnterBarcodeFragment : BaseBottomSheetDialogFragment<PriceCheckerEnterBarcodeViewModel>
{
    /// <summary>
    /// Used in the shown code only as the log tag for keyboard failures.
    /// </summary>
    public const string Tag = "PriceCheckerEnterBarcodeFragment";

    /// <summary>
    /// Taken from the activity in OnCreate and used only by ShowKeyboard.
    /// </summary>
    private InputMethodManager _inputManager;
    private TextView _title;
    private ImageView _closeButton;
    private TextInputLayout _barcodeInputLayout;
    private TextInputEditText _barcodeInput;
    private Button _okButton;
    private ImageView _clearTextButton;
    private SkottieAnimationView _loadingView;
    private SnackView _warningView;

    private Transition _appearAnimation;
    private Transition _dissappearAnimation;

    /// <summary>
    /// Called with the popup's parameter after this dialog has dismissed itself.
    /// </summary>
    public Action<ProductDetailsViewModel.Parameter> OpenProductDetailsAction { get; set; }

    protected override int LayoutId => Resource.Layout.FragmentPriceCheckerEnterBarcode;

    public override int Theme => Resource.Style.FullscreenTransparentBottomSheetDialog;

    public PriceCheckerEnterBarcodeFragment(Func<AndroidX.Fragment.App.Fragment, PriceCheckerEnterBarcodeViewModel> newViewModel) : base(newViewModel)
    {
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        _inputManager = InputMethodManager.FromContext(Activity);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // AdjustResize resizes the dialog window for the soft keyboard instead of letting the
        // keyboard cover it.
        Dialog?.Window?.SetSoftInputMode(SoftInput.AdjustResize);

        _title = view.FindViewById<TextView>(Resource.Id.textTitle);
        _closeButton = view.FindViewById<ImageView>(Resource.Id.closeButton);
        _barcodeInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.textInputLayoutBarcode);
        _barcodeInput = view.FindViewById<TextInputEditText>(Resource.Id.textInputEditTextBarcode);
        _okButton = view.FindViewById<Button>(Resource.Id.okButton);
        _clearTextButton = view.FindViewById<ImageView>(Resource.Id.clearTextButton);
        _warningView = view.FindViewById<SnackView>(Resource.Id.viewWarningSimilar);
        _loadingView = view.FindViewById<SkottieAnimationView>(Resource.Id.barcodeScanningIndicatorView);

        // Starts disabled until the bindings below push CanCheckBarcode.
        _okButton.Enabled = false;
        _warningView.Visibility = ViewStates.Gone;
        _warningView.Text = ViewModel.ScanErrorText;

        // ObserveOn moves the callback to the main thread because Dismiss touches the UI.
        ViewModel.DismissCommand.ObserveOn(MainThread.Scheduler).Subscribe(_ => Dismiss()).AutoDispose(ViewLifecycleOwner);

        // A warning left from an earlier failed lookup is hidden before the product popup opens.
        ViewModel.ShowProductCommand.SafeSubscribe(p =>
        {
            _warningView.Visibility = ViewStates.Gone;
            OpenProductDetailsMini(p);
        }, ViewLifecycleOwner);

        var binder = new EBinding();

        // Each equality lambda binds the left-hand view property to the view model property on the
        // right.
        binder.Add(() => _title.Text == ViewModel.Title);
        binder.Add(() => _barcodeInputLayout.Hint == ViewModel.Hint);
        binder.Add(() => _okButton.Enabled == ViewModel.CanCheckBarcode);
        binder.Add(() => _okButton.Activated == ViewModel.CanCheckBarcode);
        // SetState reruns whenever ViewModel.State changes, so all state-dependent view settings
        // are applied in one place.
        binder.Add(() => SetState(ViewModel.State));

        binder.Add(_closeButton, nameof(_closeButton.Click), ViewModel.Dismiss);
        binder.Add(_okButton, nameof(_okButton.Click), ViewModel.OkClicked);
        binder.Add(_clearTextButton, nameof(_clearTextButton.Click), Clear);
        binder.Add(_barcodeInput, nameof(_barcodeInput.TextChanged), OnBarcodeTextChanged);

        binder.AutoDispose(ViewLifecycleOwner);

        ViewModel.ShowErrorCommand.SafeSubscribe(a => _warningView.Visibility = ViewStates.Visible, ViewLifecycleOwner);
    }

    public override void OnDestroyView()
    {
        base.OnDestroyView();

        _title = null;
        _closeButton = null;
        _barcodeInputLayout = null;
        _barcodeInput = null;
        _okButton = null;
        _clearTextButton = null;
        _loadingView = null;
    }

    public override void OnResume()
    {
        base.OnResume();

        // Focus is requested on every resume so typing can start at once.
        _barcodeInput.RequestFocus();
    }

    /// <summary>
    /// Also fires for text set in code, such as by Clear and SetState. Whitespace-only text such as
    /// "  " keeps the clear button hidden but is still passed to the view model.
    /// </summary>
    private void OnBarcodeTextChanged()
    {
        var barcode = _barcodeInput.Text;
        var hasNoBarcode = System.String.IsNullOrWhiteSpace(barcode);

        _clearTextButton.Visibility = Converter.BoolToVisible(!hasNoBarcode);
        ViewModel.OnEnterBarcode(barcode);
    }

    private void Clear()
    {
        // This assignment fires OnBarcodeTextChanged first, so the view model receives the empty
        // barcode before Clear runs.
        _barcodeInput.Text = System.String.Empty;
        ViewModel.Clear();
    }

    private void OpenProductDetailsMini(PriceCheckerProductViewModel.Parameter parameter)
    {
        ShowBottomSheetFragment(nameof(PriceCheckerProductPopupFragment), typeof(PriceCheckerProductPopupFragment), parameter);
    }

    private BottomSheetDialogFragment ShowBottomSheetFragment(string tag, System.Type type, PriceCheckerProductViewModel.Parameter parameter)
    {
        // An existing popup under this tag is returned unchanged, so repeated product commands do
        // not stack duplicate popups.
        if (ChildFragmentManager.FindFragmentByTag(tag) is not PriceCheckerProductPopupFragment fragment)
        {
            var c = Java.Lang.Class.FromType(type);

            // Built through the activity's FragmentFactory from the Java class name of the given
            // type.
            fragment = Activity.SupportFragmentManager.FragmentFactory.Instantiate(c.ClassLoader, c.Name) as PriceCheckerProductPopupFragment;
            // Dismiss runs before the host callback, so the full details open with this dialog
            // already closing.
            fragment.ShowProductDetails = p =>
            {
                Dismiss();
                OpenProductDetailsAction.Invoke(p);
            };

            fragment.Arguments = parameter.ToNavBundle();

            // Shown in ChildFragmentManager under the tag, which is where the lookup above
            // searches.
            fragment.Show(ChildFragmentManager, tag);
        }

        return fragment;
    }

    private void SetState(PriceCheckerEnterBarcodeViewModel.VisualState state)
    {
        if (state == PriceCheckerEnterBarcodeViewModel.VisualState.Input)
        {
            // ShowKeyboard is posted to run 500 ms later, not at once.
            View.PostDelayed(ShowKeyboard, 500);
        }
        
        // Example: in Loading, or in Input with blank text, the clear button is hidden.
        _clearTextButton.Visibility = Converter.BoolToVisible(state == PriceCheckerEnterBarcodeViewModel.VisualState.Input && !System.String.IsNullOrWhiteSpace(_barcodeInput.Text));
        _okButton.Visibility = Converter.BoolToVisible(state == PriceCheckerEnterBarcodeViewModel.VisualState.Input);
        _loadingView.Visibility = Converter.BoolToVisible(state == PriceCheckerEnterBarcodeViewModel.VisualState.Loading);
        // In Loading the field is emptied and the hint switches to CheckPlaceholder. Otherwise the
        // text is restored from ViewModel.Barcode. Either assignment fires OnBarcodeTextChanged.
        _barcodeInput.Text = state == PriceCheckerEnterBarcodeViewModel.VisualState.Loading ? System.String.Empty : ViewModel.Barcode;
        _barcodeInput.Enabled = state == PriceCheckerEnterBarcodeViewModel.VisualState.Input;
        _barcodeInputLayout.Hint = state == PriceCheckerEnterBarcodeViewModel.VisualState.Loading ? ViewModel.CheckPlaceholder : ViewModel.Hint;
    }

    private void ShowKeyboard()
    {
        try
        {
            _barcodeInput.RequestFocus();
            _inputManager.ShowSoftInput(_barcodeInput, ShowFlags.Implicit);
            var text = _barcodeInput.Text;
            // Puts the caret at the end of existing text so new input is appended.
            if (!System.String.IsNullOrWhiteSpace(text) && text.Length > 0)
            {
                _barcodeInput.SetSelection(text.Length);
            }
        }
        catch (System.Exception ex)
        {
            Log.Error(Tag, $"Failed to focus keyboard - {ex}");
        }
    }
}
