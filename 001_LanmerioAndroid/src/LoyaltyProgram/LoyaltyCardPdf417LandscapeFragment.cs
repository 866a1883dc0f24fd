/*
 * Shows a full-screen dialog with the loyalty card's PDF417 barcode, card number and title. It
 * raises the host window's brightness to maximum on attach and restores the saved value on
 * dismiss. The Code property is bound to the view model's QrCode and draws the barcode into the
 * image view for each new non-blank value. View model commands either just dismiss the dialog or
 * dismiss it and open a regular or employee details fragment in place of the parent fragment.
 */
using System;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels;

namespace Lanmerio.Android.LoyaltyProgram;

#pragma warning disable CA1416
internal class LoyaltyCardPdf417LandscapeFragment : BaseDialogFragment<LoyaltyCardQrPreviewViewModel>
{
    /// <summary>
    /// Captured in SetBrightnessToMaximum before overwriting, and written back by
    /// RestoreBrightness.
    /// </summary>
    private float _previousBrightness;
    private global::Android.Widget.ImageView _codeImage;
    private string? _code;

    /// <summary>
    /// The view model is built from this fragment's navigation parameter, which the base class
    /// receives as a factory.
    /// </summary>
    public LoyaltyCardPdf417LandscapeFragment(Func<LoyaltyCardQrPreviewViewModel.Parameter, LoyaltyCardQrPreviewViewModel> newViewModel) :
        base(thisFragment => newViewModel(thisFragment.NavParam<LoyaltyCardQrPreviewViewModel.Parameter>()))
    {
    }

    public override int Theme => Resource.Style.AppTheme_Fullscreen;

    public string? Code
    {
        get => _code;
        set
        {
            // Equal values skip redrawing, and blank values are stored without drawing, so the
            // image keeps the last barcode drawn.
            if (_code == value) return;
            _code = value;
            if (string.IsNullOrWhiteSpace(value)) return;
            // _codeImage must already be set, which OnViewCreated ensures by assigning it before
            // registering the Code binding.
            _codeImage.SetPDF417Code(value);
        }
    }

    protected override int LayoutId => Resource.Layout.fragment_loyalty_card_pdf_417_landscape;

    /// <summary>
    /// This is the activity's window, so the brightness change applies there rather than to the
    /// dialog's own window.
    /// </summary>
    private global::Android.Views.Window Window => RequireActivity().Window!;

    public override void OnViewCreated(global::Android.Views.View view, global::Android.OS.Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        var cardNumber = view.RequireView<global::Android.Widget.TextView>(Resource.Id.card_number);
        var screenTitle = view.RequireView<global::Android.Widget.TextView>(Resource.Id.title);
        var advantagesButton = view.RequireView<global::Android.Widget.TextView>(Resource.Id.advantages_button);
        var copyButton = view.RequireView<global::Android.Widget.ImageButton>(Resource.Id.copy_button);
        var backButton = view.RequireView<global::Android.Widget.ImageButton>(Resource.Id.back_button);
        // Assigned before Bind, because the Code binding may call the setter, which draws into
        // this view.
        _codeImage = view.RequireView<global::Android.Widget.ImageView>(Resource.Id.loyalty_card_image);

        Bind.Add(() => Code == ViewModel.QrCode)
            .Add(() => cardNumber.Text == ViewModel.CardNumber)
            .Add(() => screenTitle.Text == ViewModel.YourLoyaltyCard)
            .Add(() => advantagesButton.Text == ViewModel.CardAdvantages)
            .Add(backButton, nameof(backButton.Click), ViewModel.CloseCommand.Trigger)
            .Add(advantagesButton, nameof(advantagesButton.Click), ViewModel.ShowAdvantagesCommand.Trigger)
            .Add(copyButton, nameof(copyButton.Click), OnCopyNumberTapped)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        ViewModel.CloseCommand.SafeSubscribe(_ =>
        {
            DismissAllowingStateLoss();
        }, ViewLifecycleOwner);

        ViewModel.OpenDetailsCommand.SafeSubscribe(_ =>
        {
            DismissAllowingStateLoss();
            // The dialog is dismissed first, then the details fragment is opened through the
            // parent fragment's manager.
            OpenDetails<LoyaltyCardDetailsFragment>();
        }, ViewLifecycleOwner);

        ViewModel.OpenEmployeeDetailsCommand.SafeSubscribe(_ =>
        {
            DismissAllowingStateLoss();
            OpenDetails<LoyaltyCardDetailsEmployeeFragment>();
        }, ViewLifecycleOwner);

        // Back dismisses and returns false, while every other key returns true.
        Dialog!.SetOnKeyListener(new DialogOnKeyListener((_, key, _) =>
        {
            if (key == global::Android.Views.Keycode.Back)
            {
                DismissAllowingStateLoss();
                return false;
            }

            return true;
        }).AutoDisposeOnDestroy(ViewLifecycleOwner));
    }

    private void OnCopyNumberTapped()
    {
        // Puts the view model's card number on the clipboard as plain text under the label
        // "CardNumber".
        var clipboard = (global::Android.Content.ClipboardManager)Activity!.GetSystemService(global::Android.Content.Context.ClipboardService)!;
        var clip = global::Android.Content.ClipData.NewPlainText("CardNumber", ViewModel.CardNumber);
        clipboard.PrimaryClip = clip;
    }

    public override void OnAttach(global::Android.Content.Context context)
    {
        base.OnAttach(context);
        // Brightness is raised at attach time, before the view is created.
        SetBrightnessToMaximum();
    }

    public override void OnDismiss(global::Android.Content.IDialogInterface dialog)
    {
        // Restores the value captured in OnAttach.
        RestoreBrightness();
    }

    private void SetBrightnessToMaximum()
    {
        var layoutParams = Window.Attributes!;
        _previousBrightness = layoutParams.ScreenBrightness;
        // 1f is full brightness in the window attributes.
        layoutParams.ScreenBrightness = 1f;
        // The attributes object must be reassigned for the window to apply the new value.
        Window!.Attributes = layoutParams;
    }

    private void RestoreBrightness()
    {
        var layoutParams = Window.Attributes!;
        layoutParams.ScreenBrightness = _previousBrightness;
        Window!.Attributes = layoutParams;
    }

    /// <summary>
    /// Works on the parent fragment's own manager: it hides the parent, adds TFragment and pushes a
    /// back stack entry so back shows the parent again.
    /// </summary>
    private void OpenDetails<TFragment>() where TFragment : Fragment =>
        ParentFragment!.ParentFragmentManager
            .BeginTransaction()
            .Hide(ParentFragment!)
            .Add<TFragment>(ParentFragment!)
            .AddToBackStack(null)
            .Commit();
}
#pragma warning restore CA1416
