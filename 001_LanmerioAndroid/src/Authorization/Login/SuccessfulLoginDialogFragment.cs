/*
 * Shows the post-login dialog; its texts, button caption and illustration all come from a
 * SuccessfulLoginViewModel built from the fragment's navigation parameter. Confirming first lets a
 * hosting LoginActivity run its success handling and then calls Proceed on the view model.
 * NavigateToAskForExtraSafeCommand opens the safe-entrance prompt and passes Dismiss so the prompt
 * can close this dialog. Pressing Back finishes the activity and exits the process instead of only
 * closing the dialog.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.SafeEntrance;
using Lanmerio.Common.PersonalCabinet.Authorization;
using EBind;
using IDialogInterfaceOnKeyListener = Android.Content.IDialogInterfaceOnKeyListener;
using JavaSystem = Java.Lang.JavaSystem;

namespace Lanmerio.Android.Authorization.Login;

internal class SuccessfulLoginDialogFragment : BaseDialogFragment<SuccessfulLoginViewModel>
{
    protected override int LayoutId => Resource.Layout.fragment_successful_login;

    public SuccessfulLoginDialogFragment(Func<SuccessfulLoginViewModel.Parameter, SuccessfulLoginViewModel> newViewModel) : 
        base(thisFragment => newViewModel(thisFragment.NavParam<SuccessfulLoginViewModel.Parameter>()))
    {
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // Subscribed in OnCreate with the fragment itself as owner, so the subscription is not
        // tied to the view's lifetime.
        ViewModel.NavigateToAskForExtraSafeCommand.SafeSubscribe(_ => NavigateToAskForSafeEntrancePage(), this);
    }
    
    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var pageTitle = view.FindViewById<TextView>(Resource.Id.page_title);
        var title = view.FindViewById<TextView>(Resource.Id.title);
        var image = view.FindViewById<ImageView>(Resource.Id.close_image);
        var message = view.FindViewById<TextView>(Resource.Id.message);
        var confirmationButton = view.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.close_button);

        pageTitle.Text = ViewModel.PageTitle;
        title.Text = ViewModel.Title;
        message.Text = ViewModel.Message;
        ((TextView)confirmationButton).Text = ViewModel.ButtonTitle;
        // A first login shows a different illustration from later logins.
        image.SetImageResource(ViewModel.IsFirstLogin ? Resource.Drawable.ic_zva_illustration : Resource.Drawable.ic_close_successful_login);
        
        new EBinding()
            .Add(confirmationButton, nameof(confirmationButton.Click), () =>
            {
                // This step runs only when the host is LoginActivity; in any other activity only
                // Proceed runs.
                if (Activity is LoginActivity mainActivity)
                {
                    mainActivity.ProceedSuccessfulLogin();
                }
                ViewModel.Proceed();
            })
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // The listener returns true for Back to consume it and false for every other key, so the
        // dialog handles those keys normally.
        Dialog.SetOnKeyListener(new DialogOnKeyListener((f, key, @event) =>
        {
            if (key == Keycode.Back)
            {
                Activity.Finish();
                // Exit(0) ends the whole process right after the activity has been asked to
                // finish.
                JavaSystem.Exit(0);
                return true;
            }
            return false;
        }).AutoDisposeOnDestroy(ViewLifecycleOwner));
    }

    private void NavigateToAskForSafeEntrancePage()
    {
        // Dismiss is handed to the helper so the safe-entrance flow can close this dialog.
        SafeEntranceHelper.OpenAskForSafeEntrancePageAfterLogin(Activity, Dismiss, null);
    }
}
