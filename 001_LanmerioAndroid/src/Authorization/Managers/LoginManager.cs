/*
 * Starts the login screen as a separate Android activity and hands the caller a task that
 * completes with true when ProceedSuccessfulLogin is called. LoginAsync,
 * ProceedLoyaltyRolloutCardOptions and OpenCardBlocked each replace the shared
 * TaskCompletionSource, so ProceedSuccessfulLogin completes only the task from the most recent of
 * these calls. LoginAsync either returns a result to the not-authenticated screen or restarts the
 * login activity, and then resets search state on the main thread shortly afterwards.
 */
using System.Threading.Tasks;
using Android.Content;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Android.Authorization.Managers;

public class LoginManager : ILoginManager
{
    public bool ShouldNavigateToProfile { get; set; }

    private readonly SearchProductsManager _searchManager;
    /// <summary>
    /// Shared by every entry method and ProceedSuccessfulLogin; it is null until an entry method
    /// has run.
    /// </summary>
    private TaskCompletionSource<bool>? _tcs = null;
    public LoginManager(SearchProductsManager searchManager)
    {
        _searchManager = searchManager;
    }

    public Task<bool> LoginAsync(bool displayOnboardings, bool wasNotAuth = false)
    {
        // A fresh source per call, so a task handed out earlier is no longer reachable from
        // ProceedSuccessfulLogin.
        _tcs = new  TaskCompletionSource<bool>();

        // Coming from MainNotAuthActivity, that activity is closed with an OK result carrying
        // stateCode 1 instead of launching the login screen here.
        if (wasNotAuth && Platform.CurrentActivity is MainNotAuthActivity mainNotAuthActivity)
        {
            Intent intent = new Intent();
            intent.PutExtra("stateCode", 1); 
            
            mainNotAuthActivity.SetResult(global::Android.App.Result.Ok, intent);
            mainNotAuthActivity.Finish();
        }
        else
        {
            // displayOnboardings true gives FirstTime, false gives SkipOnboarding.
            var launchState = displayOnboardings ? LoginActivityLaunchState.FirstTime : LoginActivityLaunchState.SkipOnboarding;
        
            var activity = Platform.CurrentActivity;
            var intent = LoginActivity.GetLaunchIntent(activity, launchState);
        
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.AddFlags(ActivityFlags.NewTask);
        
            // The caller may be off the main thread; the activity that starts the login screen is
            // the one finished.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                activity.StartActivity(intent);
                activity.Finish();
            });
        }

        // Not awaited; the caller gets the pending task immediately while the reset runs in the
        // background.
        DoResetSearchStateAsync().SafeFireAndForget();

        return _tcs.Task;
    }

    private async Task DoResetSearchStateAsync()
    {
        // The reset is queued on the main thread about 100 ms after the navigation above was
        // posted.
        await Task.Delay(100);

        MainThread.BeginInvokeOnMainThread(() =>
        {
            _searchManager.ResetSearchState();
        });
    }

    /// <summary>
    /// The login screen opens on top of the current activity, which is not finished, and the
    /// returned task completes through ProceedSuccessfulLogin.
    /// </summary>
    public Task<bool> ProceedLoyaltyRolloutCardOptions()
    {
        _tcs = new TaskCompletionSource<bool>();

        var intent = LoginActivity.GetLaunchIntent(Platform.CurrentActivity, LoginActivityLaunchState.LoyaltyRolloutCardOptions);
        
        Platform.CurrentActivity.StartActivity(intent);

        return _tcs.Task;
    }

    public Task<bool> OpenCardBlocked()
    {
        _tcs = new TaskCompletionSource<bool>();

        var intent = LoginActivity.GetLaunchIntent(Platform.CurrentActivity, LoginActivityLaunchState.LoyaltyCardBlocked);
        
        Platform.CurrentActivity.StartActivity(intent);

        return _tcs.Task;
    }

    /// <summary>
    /// TrySetResult leaves a task that already has a result unchanged, so repeated calls have no
    /// further effect.
    /// </summary>
    public void ProceedSuccessfulLogin()
    {
        _tcs.TrySetResult(true);
    }
}
