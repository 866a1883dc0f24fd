/*
 * Shows a form asking for phone, email and password, inside a parent fragment that must implement
 * IToolbarContainer. Fixed texts and the phone mask are copied from the view model once per view,
 * while field texts, button states and clicks are tied to it through EBind bindings that live as
 * long as the view. Two view-model commands, subscribed in OnCreate, replace this screen with a
 * loyalty-card screen after clearing the parent's back stack.
 */
using System;
using System.Reactive;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Common;
using Lanmerio.Common.PersonalCabinet.Authorization;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using AndroidX.Lifecycle;
using CSharpFunctionalExtensions;
using EBind;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using InputMask;
using VisibilitySwitch;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;

namespace Lanmerio.Android.Authorization;

internal class AttachToEmailFragment : BaseFragment<AttachToEmailViewModel>
{
    protected override int LayoutId => Resource.Layout.attach_to_email;

    public AttachToEmailFragment(Func<Fragment, AttachToEmailViewModel> newViewModel) : base(newViewModel)
    {
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // These subscriptions are made in OnCreate with the fragment as owner, not per view like
        // the bindings below, so they are set up once for each fragment instance.
        ViewModel.OpenCardRolloutCommand.SafeSubscribe(OpenCardRollout, this);
        ViewModel.OpenCardBlockedCommand.SafeSubscribe(OpenCardBlocked, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var progress = view.FindViewById(Resource.Id.progress);
        var layout = view.FindViewById(Resource.Id.layout);

        // The cast throws InvalidCastException if the parent fragment does not implement
        // IToolbarContainer, so this fragment must be hosted by such a container.
        // ToolbarContainerFragment is one.
        var toolbarContainerFragment = (IToolbarContainer)RequireParentFragment();
        var toolbar = toolbarContainerFragment.Toolbar;

        // Loading lists only the progress view. Ready lists the form layout and the parent's
        // toolbar.
        var visibilitySwitch = new VisibilitySwitch<VisualState>(VisualState.Loading)
        {
            { VisualState.Loading, progress },
            { VisualState.Ready, layout, toolbar }
        };

        var hint = view.FindViewById<SnackView>(Resource.Id.hint);
        var phoneTextBox = view.FindViewById<TextInputLayout>(Resource.Id.phoneTextBox);
        var phoneInput = view.FindViewById<TextInputEditText>(Resource.Id.phone);
        var emailTextBox = view.FindViewById<TextInputLayout>(Resource.Id.emailTextBox);
        var emailInput = view.FindViewById<TextInputEditText>(Resource.Id.email);
        var passwordTextBox = view.FindViewById<TextInputLayout>(Resource.Id.passwordTextBox);
        var passwordInput = view.FindViewById<TextInputEditText>(Resource.Id.password);
        var loginButton = view.FindViewById<MaterialButton>(Resource.Id.login);
        var loginWithoutEmailButton = view.FindViewById<MaterialButton>(Resource.Id.loginWithoutEmail);
        var resetPasswordButton = view.FindViewById<AppCompatButton>(Resource.Id.resetPassword);

        toolbarContainerFragment.Title = ViewModel.Title;

        hint.Text = ViewModel.Hint;
        // Applies the view model's mask to the phone field as the user types. No extra value
        // listener is passed.
        MaskedTextChangedListener.Companion.InstallOn(phoneInput, ViewModel.PhoneMask, null);
        phoneTextBox.Hint = ViewModel.PhonePlaceholder;
        emailTextBox.Hint = ViewModel.EmailPlaceholder;
        passwordTextBox.Hint = ViewModel.PasswordPlaceholder;
        loginButton.Text = ViewModel.LoginButtonTitle;
        loginWithoutEmailButton.Text = ViewModel.LoginWithoutEmailButtonTitle;
        resetPasswordButton.Text = ViewModel.ResetPasswordButtonText;

        // Each `a == b` lambda is EBind's syntax for binding a view property to a view-model
        // property. The State lambda and the SetButtonState lambda instead run code with the
        // view-model value.
        var bindings = new EBinding
        {
            () => visibilitySwitch.SwitchState(ViewModel.State),
            () => phoneInput.Text == ViewModel.PhoneText,
            () => emailInput.Text == ViewModel.EmailText,
            () => passwordInput.Text == ViewModel.PasswordText,
            () => loginButton.Enabled == ViewModel.IsLoginButtonEnabled,
            () => SetButtonState(resetPasswordButton, ViewModel.IsResetPasswordButtonEnabled),
            { loginButton, nameof(Button.Click), ViewModel.LoginAsync },
            { loginWithoutEmailButton, nameof(Button.Click), ViewModel.LoginWithoutEmailAsync },
            { resetPasswordButton, nameof(Button.Click), ViewModel.OnRecoverPasswordClick }
        };
        
        // Disposes the bindings when the view is destroyed, so a recreated view gets fresh
        // bindings and the old ones release the old widgets.
        bindings.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    private void OpenCardRollout(SignUpViewModel.Parameter parameter)
    {
        // Pops every entry of the parent's back stack, because of the inclusive flag and null
        // name, before replacing. The replacement is not added to the back stack, so back cannot
        // return to this form.
        ParentFragmentManager.PopBackStack(null, (int)FragmentManager.PopBackStackInclusive);
        // CommitAllowingStateLoss lets the command navigate even after the host has saved its
        // state, at the cost of the transaction possibly not being restored.
        ParentFragmentManager.BeginTransaction()
            .Replace<LoyaltyRolloutCardOptionsFragment>(this, parameter.ToNavBundle())
            .CommitAllowingStateLoss();
    }

    private void OpenCardBlocked(Unit _)
    {
        ParentFragmentManager.PopBackStack(null, (int)FragmentManager.PopBackStackInclusive);
        ParentFragmentManager.BeginTransaction()
            .Replace<LoyaltyCardBlockedFragment>(this)
            .CommitAllowingStateLoss();
    }

    /// <summary>
    /// Enabled uses the LabelLarge text style and the blue background. Disabled uses the gray
    /// LabelLarge style and the light background.
    /// </summary>
    private void SetButtonState(Button button, bool enabled)
    {
        button.Enabled = enabled;
        TextViewCompat.SetTextAppearance(button,
            enabled ? Resource.Style.TextAppearance_Material3_LabelLarge : Resource.Style.TextAppearance_Material3_LabelLarge_Gray);
        button.SetBackgroundResource(enabled
            ? Resource.Drawable.background_button_blue
            : Resource.Drawable.background_button_light);
    }
}
