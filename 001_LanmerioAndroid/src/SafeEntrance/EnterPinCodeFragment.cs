/*
 * PIN entry screen. Keypad presses go to EnterBiometryViewModel, and bindings push its title,
 * subtitle, error text, biometry button visibility and pin states back to the views. The back
 * button is swallowed while the fragment lives. When the view model's CloseCommand fires, control
 * passes to the hosting activity through ISafeEntranceFlowHandler.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.Activity;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.SafeEntrance.Enums;
using Lanmerio.Common.SafeEntrance.ViewModels;
using Google.Android.Material.Button;
using Java.Lang;

namespace Lanmerio.Android.SafeEntrance;

internal class EnterPinCodeFragment : BaseFragment<EnterBiometryViewModel>
{
    private TextView _subtitle;
    private TextView _errorLabel;
    private PinArea _pinArea;
    private OnBackPressedCallback _backPressCallback;

    public EnterPinCodeFragment(Func<AndroidX.Fragment.App.Fragment, EnterBiometryViewModel> newViewModel) : base(newViewModel)
    {
    }

    protected override int LayoutId => Resource.Layout.enter_pin_code_layout;

    public override void OnCreate(global::Android.OS.Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        ViewModel.CloseCommand
            .SafeSubscribe(_ => PassControlToCaller(), this);
        
        // A do-nothing callback owned by this fragment consumes back presses, so the user cannot
        // leave the PIN screen with the back button. It is disposed in Dispose.
        _backPressCallback = RequireActivity()
            .OnBackPressedDispatcher
            .AddCallback(this, () => {});
    }

    /// <summary>
    /// Does nothing when the hosting activity does not implement ISafeEntranceFlowHandler.
    /// </summary>
    private void PassControlToCaller()
    {
        (Activity as ISafeEntranceFlowHandler)?.Handle();
    }

    public override void OnViewCreated(View view, global::Android.OS.Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        
        var titleLabel = view.FindViewById<MaterialButton>(Resource.Id.forgetPinCodeButton);
        var title = view.FindViewById<TextView>(Resource.Id.enterPinTitle);
        _subtitle = view.FindViewById<TextView>(Resource.Id.pinSubtitle);
        _errorLabel = view.FindViewById<TextView>(Resource.Id.errorLabel);
        _pinArea = view.FindViewById<PinArea>(Resource.Id.pinArea);

        var enterPinView = view.FindViewById<EnterPinView>(Resource.Id.enterPinView);
        // Digits only flow into the view model here. What the screen shows comes back through the
        // bindings and the CodeStates subscription below.
        enterPinView.NumberButtonPressed += (_, i) => ViewModel.AddPinCodeDigit(i);
        enterPinView.RemoveButtonPressed += (_, _) => ViewModel.RemovePinCodeDigit();
        enterPinView.BiometryButtonPressed += (_, _) => ViewModel.OnShowBiometricLoginClick();
        

        titleLabel.Text = ViewModel.ForgotPinCode;

        var binding = new EBind.EBinding();
        binding.Add(() => title.Text == ViewModel.Title);
        binding.Add(() => _subtitle.Text == ViewModel.Subtitle);
        binding.Add(() => _errorLabel.Text == ViewModel.EnteredWrongPinCode);
        binding.Add(() => enterPinView.BiometryButtonVisibility == ViewModel.IsEntranceWithBiometry);
        // Re-evaluated whenever IsWrongPinCodeEntered changes, so the subtitle and the error label
        // swap places.
        binding.Add(() => OnWrongPinCode(ViewModel.IsWrongPinCodeEntered));
        
        binding.Add(titleLabel, nameof(titleLabel.Click), ViewModel.ForgotPinCodeClick);
        // The bindings are released when the view is destroyed, so they do not hold on to views
        // the fragment no longer shows.
        binding.AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);

        // StartWith draws the current pins at once, before the first change notification arrives.
        // The subscription ends with the view lifecycle.
        ViewModel
            .OnPropertyChanges(x => x.CodeStates)
            .StartWith(ViewModel.CodeStates)
            .SafeSubscribe(_ => SetPins(), ViewLifecycleOwner);
    }

    private void OnWrongPinCode(bool isWrongPinCodeEntered)
    {
        _subtitle.SetVisibility(!isWrongPinCodeEntered);
        _errorLabel.SetVisibility(isWrongPinCodeEntered);
    }

    private void SetPins()
    {
        _pinArea.Pins = ViewModel.CodeStates.ToArray();
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        if (disposing)
        {
            _backPressCallback?.Dispose();
        }
    }
}
