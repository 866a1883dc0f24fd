// Stand-in for the Android part of Microsoft.Maui.Essentials (Platform, ActivityState,
// ActivityStateChangedEventArgs), which the plain net10.0 build of Essentials lacks. It uses Android
// types, so it lives in the Android host stand-in, in Essentials' namespace. Init follows the app's
// activities through the stand-in's activity stack.
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        private static bool _initialized;

        public static Context AppContext => Application.Context;

        public static Activity CurrentActivity { get; private set; }

        public static event EventHandler<ActivityStateChangedEventArgs> ActivityStateChanged;

        public static void Init(Application application)
        {
            if (_initialized)
                return;
            _initialized = true;
            ActivityStack.StateChanged += OnActivityStateChanged;
        }

        public static void Init(Activity activity, Android.OS.Bundle bundle)
        {
            Init(activity.Application);
            CurrentActivity = activity;
        }

        /// <summary>The app's process has ended: its activity and its handlers are gone.</summary>
        internal static void Reset()
        {
            CurrentActivity = null;
            ActivityStateChanged = null;
        }

        /// <summary>Essentials' permission requests wait on this answer; the stand-in's Permissions answer at once.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public static void OnNewIntent(Intent intent)
        {
        }

        public static void OnResume(Activity activity = null)
        {
        }

        private static void OnActivityStateChanged(Activity activity, ActivityState state)
        {
            if (state == ActivityState.Created || state == ActivityState.Resumed)
                CurrentActivity = activity;
            else if (state == ActivityState.Destroyed && CurrentActivity == activity)
                CurrentActivity = ActivityStack.Top;
            ActivityStateChanged?.Invoke(null, new ActivityStateChangedEventArgs(activity, state));
        }
    }

    public enum ActivityState
    {
        Created = 0,
        Resumed = 1,
        Paused = 2,
        Destroyed = 3,
        SaveInstanceState = 4,
        Started = 5,
        Stopped = 6,
    }

    public class ActivityStateChangedEventArgs : EventArgs
    {
        public ActivityStateChangedEventArgs(Activity activity, ActivityState state)
        {
            Activity = activity;
            State = state;
        }

        public ActivityState State { get; }

        public Activity Activity { get; }
    }
}
