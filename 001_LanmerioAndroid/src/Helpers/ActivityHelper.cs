using System;

namespace Lanmerio.Android.Helpers;

public static class ActivityHelper
{
    /// <summary>
    /// The type of the activity on screen, so an intent can be handed to it; with no activity
    /// alive the app is started through its launcher activity.
    /// </summary>
    public static Type GetActiveOrLaunchActivity()
    {
        var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        return activity?.GetType() ?? typeof(StartActivity);
    }
}
