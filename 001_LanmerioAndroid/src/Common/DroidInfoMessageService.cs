/*
 * Shows the app's user-facing messages on Android: dialog fragments for login, sign-up, errors,
 * maintenance and VPN screens, snackbars, and alert dialogs whose chosen button can be awaited.
 * Most entry points take the activity from Platform.CurrentActivity, do nothing when it is not an
 * AppCompatActivity, and move the UI work onto the main thread. Snackbars are hosted in a view
 * picked by GetSnackbarHostLayout. The awaitable alerts complete a TaskCompletionSource from
 * whichever happens first: a button press, a cancel, a dismiss, or the cancellation token
 * dismissing the dialog.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.AppCompat.App;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Authorization;
using Lanmerio.Android.Authorization.Login;
using Lanmerio.Android.Authorization.Registration;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Maintenance;
using Lanmerio.Android.Utils;
using Lanmerio.Android.Vpn;
using Lanmerio.Common.AppConfigError;
using Lanmerio.Common.Common;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Lanmerio.Common.Vpn;
using AsyncAwaitBestPractices;
using Google.Android.Material.BottomNavigation;
using Microsoft.Maui.ApplicationModel;
using System.Threading;

using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Lanmerio.Android.Common;

public class DroidInfoMessageService : Java.Lang.Object, IInfoMessageService, IDialogInterfaceOnShowListener
{
    /// <summary>
    /// When set, this view becomes the snackbar host ahead of every other lookup in
    /// GetSnackbarHostLayout, even when no AppCompatActivity is current.
    /// </summary>
    public ViewGroup? TopFragmentView { get; set; }
    /// <summary>
    /// Passed to LanmerioSnackbar.Make so snackbars can sit below top chrome.
    /// </summary>
    public int SnackbarTopMargin { get; set; }
    
    public void ShowSuccessfulLogin(SuccessfulLoginViewModel.Parameter parameter)
    {
        if (Platform.CurrentActivity is not AppCompatActivity activity)
        {
            return;
        }

        // The dialog is built in an async helper that is fired and forgotten from the UI thread,
        // so this method returns before the fragment is shown.
        activity.RunOnUiThread(
            () => ShowSuccessfulLoginDialogFragment(activity, parameter).SafeFireAndForget());
    }

    private async Task ShowSuccessfulLoginDialogFragment(AppCompatActivity activity, SuccessfulLoginViewModel.Parameter parameter)
    {
        var supportFragmentManager = await activity.GetSupportFragmentManagerAsync();
        var fragment = supportFragmentManager.FragmentFactory.Instantiate<SuccessfulLoginDialogFragment>();

        // A null parameter is replaced by one built from null and false, so ToNavBundle always has
        // an object to serialize.
        if (parameter is null)
            parameter = new SuccessfulLoginViewModel.Parameter(null, false);

        fragment.Arguments = parameter.ToNavBundle();
        // The fragment is shown through activity.SupportFragmentManager with no tag; the awaited
        // manager is used only for its fragment factory.
        fragment.Show(activity.SupportFragmentManager, null);
    }
    
    public void ShowSuccessfulSignUp(SuccessfulSignUpViewModel.Parameter parameter)
    {
        if (Platform.CurrentActivity is not AppCompatActivity activity)
        {
            return;
        }

        activity.RunOnUiThread(
            () =>
            {
                var fragment = activity.SupportFragmentManager.FragmentFactory.Instantiate<SuccessfulSignUpDialogFragment>();
                fragment.Arguments = parameter.ToNavBundle();
                fragment?.Show(activity.SupportFragmentManager, null);
            });
    }

    public void ShowCommonError(
        FullscreenErrorType errorType = FullscreenErrorType.UnknownError,
        bool closeable = true,
        Action? onNext = null
    )
    {
        if (Platform.CurrentActivity is not AppCompatActivity activity)
            return;

        activity.RunOnUiThread(
            () =>
            {
                // The fragment is created by its Java class name through the activity's class
                // loader and then cast back; the blocked-account, maintenance and VPN screens use
                // the same pattern.
                var fragment = activity.SupportFragmentManager.FragmentFactory.Instantiate(
                    activity.ClassLoader,
                    Java.Lang.Class.FromType(typeof(ErrorFullscreenDialogFragment)).Name) as ErrorFullscreenDialogFragment;
                fragment.Arguments = new ErrorFullscreenViewModel.Parameter(errorType, closeable).ToNavBundle();
                fragment.Show(activity.SupportFragmentManager, fragment.Tag);
            });
    }
    
    public void ShowBlockedAccountError()
    {
        if (Platform.CurrentActivity is not AppCompatActivity activity)
            return;

        activity.RunOnUiThread(
            () =>
            {
                var fragment = activity.SupportFragmentManager.FragmentFactory.Instantiate(
                    activity.ClassLoader,
                    Java.Lang.Class.FromType(typeof(BlockedAccountFragment)).Name) as BlockedAccountFragment;
                // The null-conditional Show skips the dialog if the factory result is not a
                // BlockedAccountFragment.
                fragment?.Show(activity.SupportFragmentManager, null);
            });
    }

    public void ShowNotImplementedMessage()
    {
        ShowSnackbar($"Будет доступно в следующем обновлении", SnackbarImage.None);
    }

    public void ShowSnackbar(string message, SnackbarImage image = SnackbarImage.Attention, int seconds = 0)
    {
        // The host layout is resolved on the calling thread before posting to the main thread; if
        // none is found, the message is dropped silently.
        var layout = GetSnackbarHostLayout();
        if (layout is null)
            return;

        MainThread.BeginInvokeOnMainThread(() =>
        {
            var snackbar = LanmerioSnackbar.Make(layout, message, image, SnackbarTopMargin);
            // Zero keeps the default duration set by LanmerioSnackbar.Make; any other value counts
            // as seconds, so 3 becomes SetDuration(3000).
            if (seconds != 0)
                snackbar.SetDuration(seconds * 1000);
            snackbar.Show();
        });
    }

    public void ShowAlert(
        string title,
        string message,
        AlertButton[] alertButtons,
        CancellationToken token,
        bool isCanceledOnTouchOutside,
        bool isCanceledOnBack)
    {
        // When the current activity is not an AppCompatActivity, no dialog is shown and nothing is
        // reported.
        var activity = Platform.CurrentActivity;
        if (activity is AppCompatActivity appCompatActivity)
        {
            appCompatActivity.RunOnUiThread(() =>
            {
                var mAlertDialog = new AlertDialog.Builder(appCompatActivity)
                    .SetTitle(title)
                    .SetMessage(message);

                // Buttons of any other ActionType are not added. Negative and Close share the
                // dialog's single negative slot, so a later button of the same slot replaces an
                // earlier one.
                foreach (var alertButton in alertButtons)
                {
                    switch (alertButton.Type)
                    {
                        case ActionType.Positive:
                            mAlertDialog.SetPositiveButton(alertButton.Title, DecorateAlertButtonAction(alertButton.Action));
                            break;

                        case ActionType.Negative:
                        case ActionType.Close:
                            mAlertDialog.SetNegativeButton(alertButton.Title, DecorateAlertButtonAction(alertButton.Action));
                            break;
                    }
                }

                var result = mAlertDialog.Create();
                result.SetCanceledOnTouchOutside(isCanceledOnTouchOutside);
                result.SetCancelable(isCanceledOnBack);
                result.Show();

                // If the token is already canceled, Register runs Dismiss at once, closing the
                // dialog right after it appears; passing true routes a later Dismiss through the
                // synchronization context captured at registration.
                token.Register(result.Dismiss, true);
            });
        }
    }

    public Task<AlertButton> ShowAlertAsync(string title, string message,
        AlertButton[] alertButtons, CancellationToken token = default)
    {
        // Null buttons fail fast, before any thread hop; an empty array still shows a dialog,
        // which can then end only by cancel, dismiss or the token.
        if (alertButtons is null)
            throw new ArgumentNullException(nameof(alertButtons));
        
        var activity = Platform.CurrentActivity;
        if (activity is AppCompatActivity appCompatActivity)
        {
            // No dialog is shown for a finishing activity; the caller gets null at once, the same
            // result as a dismissed dialog or a missing AppCompatActivity.
            if (appCompatActivity.IsFinishing)
            {
                return Task.FromResult<AlertButton>(null);
            }
            var tcs = new TaskCompletionSource<AlertButton>();
            appCompatActivity.RunOnUiThread(() =>
            {
                var mAlertDialog = new AlertDialog.Builder(appCompatActivity)
                    .SetTitle(title)
                    .SetMessage(message);

                foreach (var alertButton in alertButtons)
                {
                    // On a tap, the button's own Action runs, the task completes with that button,
                    // and then DecorateAlertButtonAction dismisses the dialog. The dismiss
                    // listener's TrySetResult(null) is then ignored because the task already has a
                    // result.
                    var listener = DecorateAlertButtonAction(() =>
                    {
                        alertButton.Action?.Invoke();
                        tcs.TrySetResult(alertButton);
                    });
                    
                    switch (alertButton.Type)
                    {
                        case ActionType.Positive:
                            mAlertDialog.SetPositiveButton(alertButton.Title, listener);
                            break;

                        case ActionType.Negative:
                        case ActionType.Close:
                            mAlertDialog.SetNegativeButton(alertButton.Title, listener);
                            break;
                    }
                }

                // One listener object serves both cancel and dismiss; a back press or outside
                // touch can fire both, and TrySetResult keeps only the first, giving null when no
                // button was chosen.
                var dissmissInterface = new DialogInterfaceOnDismissListener(() =>
                {
                    tcs.TrySetResult(null);
                });
                
                var result = mAlertDialog.Create();
                result.SetOnCancelListener(dissmissInterface);
                result.SetOnDismissListener(dissmissInterface);
                result.Show();
                
                token.Register(result.Dismiss, true);
            });
            // The task is returned before the dialog exists and is completed from the UI thread
            // when a button, a cancel, a dismiss or the token ends the dialog.
            return tcs.Task;
        }

        return Task.FromResult<AlertButton>(null);
    }
    
    public Task<(AlertButton button, string textFieldText)> ShowTextFieldAlertAsync
        (string title, string message, AlertButton[] alertButtons, CancellationToken token = default)
    {
        if (alertButtons is null)
            throw new ArgumentNullException(nameof(alertButtons));

        var activity = Platform.CurrentActivity;
        if (activity is AppCompatActivity appCompatActivity)
        {
            var tcs = new TaskCompletionSource<(AlertButton button, string textFieldText)>();
            appCompatActivity.RunOnUiThread(() =>
            {
                var mAlertDialog = new AlertDialog.Builder(appCompatActivity);
                // The field is wrapped in a FrameLayout so that FrameLayout.LayoutParams margins,
                // 20 dp converted by ConvertDpToPixels, can inset it from both sides of the
                // dialog.
                var editText = new EditText(appCompatActivity);
                editText.Hint = "Ваш e-mail";
                editText.SetSingleLine();

                var frameLayout = new FrameLayout(appCompatActivity);
                var layoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.WrapContent);
                layoutParams.LeftMargin = Lanmerio.Android.Utils.Util.ConvertDpToPixels(20);
                layoutParams.RightMargin = Lanmerio.Android.Utils.Util.ConvertDpToPixels(20);
                editText.LayoutParameters = layoutParams;
                frameLayout.AddView(editText);
                
                mAlertDialog.SetTitle(title).SetMessage(message).SetView(frameLayout); 

                foreach (var alertButton in alertButtons)
                {
                    var listener = DecorateAlertButtonAction(() =>
                    {
                        alertButton.Action?.Invoke();
                        // The text is read when the button is pressed, before the dialog is
                        // dismissed; a null Text becomes an empty string.
                        tcs.TrySetResult((alertButton, editText.Text ?? string.Empty));
                    });
                    
                    switch (alertButton.Type)
                    {
                        case ActionType.Positive:
                            mAlertDialog.SetPositiveButton(alertButton.Title, listener);
                            break;

                        case ActionType.Negative:
                        case ActionType.Close:
                            mAlertDialog.SetNegativeButton(alertButton.Title, listener);
                            break;
                    }
                }

                var dissmissInterface = new DialogInterfaceOnDismissListener(() =>
                {
                    // Closing without a button yields a null button and empty text, the same pair
                    // returned when no AppCompatActivity is current.
                    tcs.TrySetResult((null, string.Empty));
                });
                
                var result = mAlertDialog.Create();
                result.SetOnCancelListener(dissmissInterface);
                result.SetOnDismissListener(dissmissInterface);
                result.Show();
                
                token.Register(result.Dismiss, true);
            });
            return tcs.Task;
        }

        return Task.FromResult<(AlertButton button, string textFieldText)>((null, string.Empty));
    }

    public void ShowMaintenanceScreen(MaintenanceViewModel.Parameter parameter)
    {
        if (Platform.CurrentActivity is not AppCompatActivity activity)
        {
            return;
        }

        // The activity is captured now but used only after a 500 ms wait on a pool thread, and the
        // fragment is then created on the UI thread. The returned task is discarded, so callers
        // cannot await or observe it.
        _ = (Task.Run(async () => {
            await Task.Delay(500);
            activity.RunOnUiThread(() =>
            {
                // Any failure while creating or showing the fragment is swallowed, including one
                // caused by a null cast result, and then no screen appears.
                try
                {
                    var fragment = activity.SupportFragmentManager.FragmentFactory.Instantiate(
                        activity.ClassLoader,
                        Java.Lang.Class.FromType(typeof(MaintenanceDialogFragment)).Name) as MaintenanceDialogFragment;

                    fragment.Arguments = parameter.ToNavBundle();
                    fragment.Show(activity.SupportFragmentManager, fragment.Tag);
                }
                catch
                {
                    //ignored
                }
            });
        }));
    }
    
    public void ShowVpnScreen(VpnViewModel.Parameter parameter)
    {
        if (Platform.CurrentActivity is not AppCompatActivity activity)
        {
            return;
        }
        
        activity.RunOnUiThread(
            () =>
            {
                // This catch only sees exceptions thrown before ShowDialogFragment's first await;
                // later failures are left to SafeFireAndForget.
                try
                {
                    ShowDialogFragment(activity, parameter).SafeFireAndForget();
                }
                catch
                {
                    //ignored
                }
            });
        
    }

    private async Task ShowDialogFragment(AppCompatActivity activity, VpnViewModel.Parameter parameter)
    {
        var supportFragmentManager = await activity.GetSupportFragmentManagerAsync();
        var fragment = supportFragmentManager.FragmentFactory.Instantiate(
            activity.ClassLoader,
            Java.Lang.Class.FromType(typeof(VpnDialogFragment)).Name) as VpnDialogFragment;

        fragment.Arguments = parameter.ToNavBundle();
        fragment.Show(activity.SupportFragmentManager, fragment.Tag);
    }

    /// <summary>
    /// This show callback finds the negative button of an AlertDialog and turns off all-caps on its
    /// label; other dialog types are left unchanged.
    /// </summary>
    public void OnShow(IDialogInterface dialog)
    {
        var button = (dialog as AlertDialog)?.GetButton((int)DialogButtonType.Negative);
        button?.SetAllCaps(false);
    }

    /// <summary>
    /// The first match wins, in this order: TopFragmentView, the fragment tagged
    /// ToolbarContainerFragment, the first child of the overlay container, and then the visible
    /// child of the main fragment container.
    /// </summary>
    private ViewGroup? GetSnackbarHostLayout()
    {
        if (TopFragmentView is not null)
            return TopFragmentView;
        
        if (Platform.CurrentActivity is not AppCompatActivity appCompatActivity)
            return null;

        // Проверяем AuthorizationDialogFragment в первую очередь
        var authDialogView = GetAuthorizationDialogView(appCompatActivity);
        if (authDialogView is not null)
            return authDialogView;

        var overlayView = GetOverlayView(appCompatActivity);
        if (overlayView is not null)
            return (overlayView);

        return GetCurrentTabView(appCompatActivity);
    }

    private ViewGroup? GetAuthorizationDialogView(AppCompatActivity? activity)
    {
        // A match needs a ToolbarContainerFragment under that tag whose root view is a ViewGroup;
        // otherwise null sends the search on to the overlay.
        var authDialogFragment = activity?.SupportFragmentManager.FindFragmentByTag("ToolbarContainerFragment")
                                      as ToolbarContainerFragment;

        if (authDialogFragment?.View is ViewGroup viewGroup)
        {
            return viewGroup;
        }
        return null;
    }
    
    private static ViewGroup? GetOverlayView(AppCompatActivity appCompatActivity)
    {
        var overlayFragment = appCompatActivity.FindViewById<AndroidX.Fragment.App.FragmentContainerView>(Resource.Id.overlay_fragment_container);
        
        // Only the first child is considered; an empty container, or a first child that is not a
        // ViewGroup, gives null.
        if (overlayFragment is not null && overlayFragment.ChildCount > 0)
        {
            var firstChild = overlayFragment.GetChildAt(0);
            if (firstChild is ViewGroup viewGroup)
            {
                return viewGroup;
            }
        }

        return null;
    }
    
    private static ViewGroup? GetCurrentTabView(AppCompatActivity appCompatActivity)
    {
        var currentTabView = appCompatActivity.FindViewById<AndroidX.Fragment.App.FragmentContainerView>(Resource.Id.fragment_container);
        if (currentTabView is null)
            return null;
        
        // The first visible child is taken; if it is not a ViewGroup, the result is null and later
        // children are not examined.
        for (var layerIndex = 0; layerIndex < currentTabView.ChildCount; layerIndex++)
        {
            var view = currentTabView.GetChildAt(layerIndex);
            if (view?.Visibility == ViewStates.Visible)
            {
                return view as ViewGroup;
            }
        }
        
        return null;
    }

    private EventHandler<DialogClickEventArgs> DecorateAlertButtonAction(Action action)
    {
        // Wraps a button action so that it runs first and the dialog, taken from the click sender,
        // is dismissed afterward; a null action only dismisses.
        return new EventHandler<DialogClickEventArgs>((s, e) =>
        {
            action?.Invoke();
            (s as IDialogInterface)?.Dismiss();
        });
    }

    public Task<AlertButton> ShowDialogAsync(string title, string message, AlertButton[] alertButtons)
    {
        // No token is passed, so a dialog opened this way cannot be closed by cancellation.
        return ShowAlertAsync(title, message, alertButtons);
    }

    public void ShowHomePage()
    {
        var activity = Platform.CurrentActivity;
        // Only MainActivity is handled; from any other activity the call does nothing.
        if (activity is not MainActivity appCompatActivity)
            return;
        
        appCompatActivity.RunOnUiThread(() =>
        {
            var navigationBar = appCompatActivity.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view);
            if (navigationBar is null)
                return;
            
            navigationBar.SelectedItemId = Resource.Id.home_tabbar_item;
            navigationBar.SelectedItemId = Resource.Id.home_tabbar_item;
        });
    }
}
