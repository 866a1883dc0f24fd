/*
 * Opens the enter-PIN page on the current activity when the shared safe-entrance observer asks for
 * it. It skips activities that are not AppCompat and the safe-entrance container activity itself,
 * so the page is never opened from inside its own host.
 */
using AndroidX.AppCompat.App;
using Lanmerio.Common.SafeEntrance;
using Lanmerio.Common.SafeEntrance.Managers;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Android.SafeEntrance;

public class AndroidSafeEntranceStateObserver : BaseSafeEntranceAppStateObserver
{
    public AndroidSafeEntranceStateObserver(ISafeEntranceManager safeEntranceManager) : base(safeEntranceManager)
    {
    }

    protected override void ShowEnterPinPageIfNeeded()
    {
        // There may be no current activity at all, for example while the app is still starting.
        if (Platform.CurrentActivity is not AppCompatActivity currentAppCompatActivity)
        {
            return;
        }

        if (currentAppCompatActivity is not SafeEntranceContainerActivity)
        {
            SafeEntranceHelper.OpenEnterPinPageWhenEnterForeground(currentAppCompatActivity);
        }
    }
}
