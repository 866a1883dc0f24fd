/*
 * Shows the first screen of sign-in and turns the view model's commands into navigation. Its texts
 * are copied from the view model once, when the view is created. The sign-in and registration
 * buttons call the view model, which answers through LoginCommand or RegistrationCommand, and this
 * fragment then replaces itself in the parent fragment manager. The catalogue button starts
 * MainNotAuthActivity for a result, and an OK result's "stateCode" extra is handed back to the
 * view model. The toolbar title follows the view model's State.
 */
using System;
using System.Reactive;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Authorization.Login;
using Lanmerio.Android.Authorization.Registration;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.PersonalCabinet.Authorization;
using EBind;

namespace Lanmerio.Android.Authorization;

/// <summary>
/// The start of the sign-in flow: sign in, or register a new account.
/// </summary>
internal class AuthOrRegisterFragment : BaseFragment<AuthOrRegisterViewModel>
{
    /// <summary>
    /// Marks the catalogue activity's result so OnActivityResult can tell it apart from other
    /// results.
    /// </summary>
    private const int ShowCatalogRequestCode = 1;

    protected override int LayoutId => Resource.Layout.fragment_auth_or_register;

    /// <summary>
    /// The view model is built from the navigation parameter read from this fragment's arguments.
    /// </summary>
    public AuthOrRegisterFragment(Func<AuthOrRegisterViewModel.Parameter, AuthOrRegisterViewModel> newViewModel)
        : base(fragment => newViewModel(fragment.RequireNavParam<AuthOrRegisterViewModel.Parameter>())) { }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // These subscriptions are made once per fragment in OnCreate, so they do not depend on the
        // view being recreated.
        ViewModel.LoginCommand.SafeSubscribe(OpenLogin, this);
        ViewModel.RegistrationCommand.SafeSubscribe(OpenRegistration, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var underLogoText = view.FindViewById<TextView>(Resource.Id.auth_or_register_under_logo_text);
        var loginDescription = view.FindViewById<TextView>(Resource.Id.auth_or_register_login_description);
        var signButton = view.FindViewById<Button>(Resource.Id.auth_or_register_sign_button);
        var registerDescription = view.FindViewById<TextView>(Resource.Id.auth_or_register_register_description);
        var registerButton = view.FindViewById<Button>(Resource.Id.auth_or_register_register_button);
        var showCatalogButton = view.FindViewById<Button>(Resource.Id.auth_or_register_show_catalog_button);

        // These are plain assignments, so a later change to these view model texts does not reach
        // the screen.
        underLogoText.Text = ViewModel.UnderLogoText;
        loginDescription.Text = ViewModel.LoginDescription;
        signButton.Text = ViewModel.SignButton;
        registerDescription.Text = ViewModel.RegisterDescription;
        registerButton.Text = ViewModel.RegisterButton;
        showCatalogButton.Text = ViewModel.ShowCatalogButton;

        // If the parent is not an IToolbarContainer, this is null and SetTitle leaves the title
        // alone.
        var parent = ParentFragment as IToolbarContainer;

        new EBinding
        {
            () => SetTitle(parent, ViewModel.State),
            { signButton, nameof(Button.Click), ViewModel.SignClicked },
            { registerButton, nameof(Button.Click), ViewModel.RegistrationClicked },
            { showCatalogButton, nameof(Button.Click), OpenCatalog }
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    private void SetTitle(IToolbarContainer parent, AuthOrRegisterViewModel.VisualState state)
    {
        // Only NotAuth gets NotAuthTitle; every other state shows Title.
        if (parent != null)
            parent.Title = state == AuthOrRegisterViewModel.VisualState.NotAuth ? ViewModel.NotAuthTitle : ViewModel.Title;
    }

    /// <summary>
    /// The guest catalogue answers with the state the sheet is to show when the guest comes back to
    /// sign in.
    /// </summary>
    private void OpenCatalog() =>
        StartActivityForResult(new Intent(RequireContext(), typeof(MainNotAuthActivity)), ShowCatalogRequestCode);

    public override void OnActivityResult(int requestCode, int resultCode, Intent data)
    {
        base.OnActivityResult(requestCode, resultCode, data);
        // Cancelled results and other request codes are ignored. A result without "stateCode"
        // passes 0.
        if (requestCode == ShowCatalogRequestCode && resultCode == (int)global::Android.App.Result.Ok)
            ViewModel.ChangeStateFromResult(data.GetIntExtra("stateCode", 0));
    }

    private void OpenLogin(LoginViewModel.Parameter parameter)
    {
        // Adding to the back stack lets Back return to this screen from login.
        ParentFragmentManager
            .BeginTransaction()
            .Replace<LoginFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }

    private void OpenRegistration(Unit unit)
    {
        // Registration needs no data, so RegisterFragment gets no navigation bundle.
        ParentFragmentManager
            .BeginTransaction()
            .Replace<RegisterFragment>(this)
            .AddToBackStack(null)
            .Commit();
    }
}
