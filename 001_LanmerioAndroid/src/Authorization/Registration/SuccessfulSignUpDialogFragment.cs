/*
 * Dialog shown after a successful sign-up, whose view model is built from a navigation parameter
 * read from this fragment. It shows an illustration, title, message and two buttons bound to the
 * view model's Proceed and GoToProfile. Those lead to view model commands: one dismisses the
 * dialog and opens the safe-entrance prompt, the other starts MainActivity. In both paths the
 * hosting LoginActivity's ProceedSuccessfulLogin is called, immediately or after the prompt
 * closes.
 */
using System;
using System.Reactive;
using Android.OS;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.SafeEntrance;
using Lanmerio.Common.PersonalCabinet.Authorization;
using EBind;
using Google.Android.Material.Button;
using View = Android.Views.View;

namespace Lanmerio.Android.Authorization.Registration;

internal class SuccessfulSignUpDialogFragment : BaseDialogFragment<SuccessfulSignUpViewModel>
{
    protected override int LayoutId => Resource.Layout.dialog_successful_signup;

    /// <summary>
    /// The base class calls this factory with the fragment, which supplies the required navigation
    /// parameter.
    /// </summary>
    public SuccessfulSignUpDialogFragment(Func<SuccessfulSignUpViewModel.Parameter, SuccessfulSignUpViewModel> newViewModel) : base(
        thisFragment => newViewModel(thisFragment.RequireNavParam<SuccessfulSignUpViewModel.Parameter>()))
    {}

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        
        ViewModel.NavigateToAskForExtraSafeCommand.SafeSubscribe(NavigateToAskForSafeEntrancePage, this);
        ViewModel.NavigateToProfileCommand.SafeSubscribe(NavigateToProfile, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var illustrationImageView = view.FindViewById<ImageView>(Resource.Id.illustrationImageView);
        var titleView = view.FindViewById<TextView>(Resource.Id.titleView);
        var messageView = view.FindViewById<TextView>(Resource.Id.messageTextView);

        var proceedButton = view.FindViewById<MaterialButton>(Resource.Id.proceedButton);
        var goToProfileButton = view.FindViewById<MaterialButton>(Resource.Id.goToProfileButton);

        // HasExistisPlasticCard true shows the card-with-flash picture, otherwise the gift
        // picture.
        illustrationImageView.SetImageResource(ViewModel.HasExistisPlasticCard ? Resource.Drawable.pic_card_with_flash : Resource.Drawable.pic_gift);

        titleView.Text = ViewModel.Title;
        messageView.Text = ViewModel.Message;

        proceedButton.Text = ViewModel.ProceedButtonTitle;
        goToProfileButton.Text = ViewModel.GoToProfileButtonTitle;

        var binding = new EBinding
        {
            { proceedButton, nameof(Button.Click), ViewModel.Proceed },
            { goToProfileButton, nameof(Button.Click), ViewModel.GoToProfile }
        };
            
        // Disposed with the view lifecycle, since the bindings reference this view's buttons.
        binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    void NavigateToAskForSafeEntrancePage(Unit _)
    {
        Dismiss();
        // Captured before the prompt opens; if the host is not a LoginActivity this is null and
        // the callback does nothing.
        var loginActivity = Activity as LoginActivity;
        // With no resume callback, ProceedSuccessfulLogin runs only once the safe-entrance page is
        // destroyed.
        SafeEntranceHelper.OpenAskForSafeEntrancePageAfterLogin(Activity, onResumedCallback: null, onDestroyedCallback: ()=>
        {
            loginActivity?.ProceedSuccessfulLogin();
        });
    }

    void NavigateToProfile(Unit _)
    {
        // Nothing happens unless the host is a LoginActivity; MainActivity is started before the
        // login is reported as successful.
        if (Activity is LoginActivity loginActivity)
        {
            this.Activity.StartActivity(typeof(MainActivity));
            loginActivity.ProceedSuccessfulLogin();
        }
    }
}
