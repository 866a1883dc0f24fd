/*
 * Static entry points that start SafeEntranceContainerActivity on either the safe-entrance prompt
 * or the PIN page, marking starts from the splash screen as transient. The after-login variant
 * also listens to MAUI activity state changes so it can report when that activity resumes and when
 * it is destroyed.
 */
using System;
using Android.App;
using Android.Content;
using Maui = Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Android.SafeEntrance;

public static class SafeEntranceHelper
{
    public static void OpenAskForSafeEntrancePageFromSpash(Activity context)
    {
        GetIntentAndRun(context, SafeEntranceParameter.SafeEntrancePrompt, true);
    }

    public static void OpenAskForSafeEntrancePageAfterLogin(Activity context, Action onResumedCallback, Action onDestroyedCallback)
    {
        GetIntentAndRun(context, SafeEntranceParameter.SafeEntrancePrompt, false);

        // Matches any SafeEntranceContainerActivity instance. With no destroy callback, the
        // handler detaches after the first resume. Otherwise it stays attached and keeps reporting
        // resumes until a Destroyed event runs the destroy callback and detaches it.
        void EventHandler(object o, Maui.ActivityStateChangedEventArgs e)
        {
            if (e.Activity is SafeEntranceContainerActivity && e.State == Maui.ActivityState.Resumed)
            {
                onResumedCallback?.Invoke();
                if (onDestroyedCallback is null)
                {
                    Maui.Platform.ActivityStateChanged -= EventHandler;
                }
            }
            else if (e.Activity is SafeEntranceContainerActivity && e.State == Maui.ActivityState.Destroyed)
            {
                onDestroyedCallback?.Invoke();
                Maui.Platform.ActivityStateChanged -= EventHandler;
            }
        }

        Microsoft.Maui.ApplicationModel.Platform.ActivityStateChanged += EventHandler;
    }

    public static void OpenEnterPinPageFromSplash(Activity context)
    {
        GetIntentAndRun(context, SafeEntranceParameter.EnterPinCodePage, true);
    }
    
    public static void OpenEnterPinPageWhenEnterForeground(Activity context)
    {
        GetIntentAndRun(context, SafeEntranceParameter.EnterPinCodePage, false);
    }
    
    /// <summary>
    /// isTransient is stored in the intent bundle next to the page choice.
    /// </summary>
    private static void GetIntentAndRun(Context context, SafeEntranceParameter safeEntranceParameter, bool isTransient)
    {
        var intent = SafeEntranceContainerActivity.GetStartSafeEntranceIntet(context, safeEntranceParameter, isTransient);

        context.StartActivity(intent);
    }
}
