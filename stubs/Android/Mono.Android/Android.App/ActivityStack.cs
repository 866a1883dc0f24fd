// Stand-in for the Android host (Mono.Android): the part of Android's activity manager that runs the app's
// one task. StartActivity(intent) creates the activity named by the intent on the main loop and runs
// OnCreate, OnStart, OnResume (the one below is paused, then stopped); Finish and back run the way down
// (OnPause, OnStop, OnDestroy) and resume the one below. ClearTop / ClearTask / NewTask, the SingleTop /
// SingleTask launch modes and results for StartActivityForResult behave as on the device. An intent with no
// activity class goes to the app's activity whose [IntentFilter] takes its action and data (a link of the
// app's own); else (a web link, a dialer, a share) it is for another app: it is logged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui.ApplicationModel;

namespace Android.App
{
    internal static class ActivityStack
    {
        private static readonly List<Activity> Stack = new List<Activity>();

        /// <summary>The intents started and not yet run.</summary>
        private static readonly List<Intent> Starting = new List<Intent>();

        private const long LauncherUpMillis = 1000;

        public static IReadOnlyList<Activity> Activities => Stack;

        public static Activity Top => Stack.Count > 0 ? Stack[Stack.Count - 1] : null;

        public static event Action<Activity, ActivityState> StateChanged;

        public static void Start(Context from, Intent intent, Bundle options, int requestCode = -1)
        {
            if (intent.ComponentType == null && Resolve(intent) is Type filtered)
                intent.SetClass(from, filtered);
            if (intent.ComponentType == null)
            {
                Console.WriteLine($"[Android] handed to another app: {intent.Target ?? intent}");
                return;
            }
            var caller = from as Activity;
            lock (Starting)
                Starting.Add(intent);
            Looper.MainLooper.Post(() =>
            {
                lock (Starting)
                    Starting.Remove(intent);
                DoStart(caller, intent, requestCode);
            });
        }

        /// <summary>The app's activity with an intent filter that takes the intent's action and data (scheme, host), or null.</summary>
        private static Type Resolve(Intent intent) => Application.Current.GetType().Assembly.GetTypes()
            .Where(type => typeof(Activity).IsAssignableFrom(type))
            .FirstOrDefault(type => type.GetCustomAttributes<IntentFilterAttribute>(false).Any(filter => filter.Actions.Contains(intent.Action)
                && (filter.DataSchemes == null ? intent.Data == null : filter.DataSchemes.Contains(intent.Data?.Scheme))
                && (filter.DataHosts == null || filter.DataHosts.Contains(intent.Data?.Host))));

        /// <summary>The app's process ends: the intents it started and Android has not run yet.</summary>
        public static List<Intent> TakeStarting()
        {
            lock (Starting)
            {
                var starting = Starting.ToList();
                Starting.Clear();
                return starting;
            }
        }

        /// <summary>The app's process has ended: its activities are gone, with no more calls.</summary>
        public static void Clear() => Stack.Clear();

        private static void DoStart(Activity caller, Intent intent, int requestCode)
        {
            var type = intent.ComponentType;
            var launchMode = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? LaunchMode.Multiple;
            var flags = intent.Flags;
            var existing = Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);

            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
            {
                existing = null;
            }
            else if (existing != null && (launchMode == LaunchMode.SingleTask || launchMode == LaunchMode.SingleInstance
                || (flags.HasFlag(ActivityFlags.ClearTop) && (flags.HasFlag(ActivityFlags.SingleTop) || launchMode == LaunchMode.SingleTop))
                || ((flags.HasFlag(ActivityFlags.SingleTop) || launchMode == LaunchMode.SingleTop) && existing == Top)))
            {
                foreach (var above in Stack.Skip(Stack.IndexOf(existing) + 1).Reverse().ToList())
                    Destroy(above);
                existing.DeliverNewIntent(intent);
                BringUp(existing);
                return;
            }

            var activity = Create(type);
            activity.Intent = intent;
            if (caller != null && requestCode >= 0)
            {
                activity.ResultTarget = caller;
                activity.ResultRequestCode = requestCode;
            }

            var below = Stack.Where(a => !a.IsFinishing).ToList();
            var toDestroy = new List<Activity>();
            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
                toDestroy.AddRange(below);
            else if (flags.HasFlag(ActivityFlags.ClearTop) && existing != null)
                toDestroy.AddRange(below.Skip(below.IndexOf(existing)));

            var previous = Top;
            if (previous != null && previous.State == ActivityState.Resumed)
                previous.PerformPause();
            foreach (var old in toDestroy)
                old.IsFinishing = true;

            Stack.Add(activity);
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();

            foreach (var old in toDestroy.AsEnumerable().Reverse())
                Destroy(old);
            if (previous != null && Stack.Contains(previous) && previous.State == ActivityState.Paused)
                previous.PerformStop();
        }

        private static Activity Create(Type type)
        {
            var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (constructor != null)
                return (Activity)constructor.Invoke(null);
            constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null)
                ?? throw new InvalidOperationException($"Unable to instantiate activity {type.FullName}: it has no default constructor");
            return (Activity)constructor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer });
        }

        public static void Finish(Activity activity)
        {
            if (activity.IsFinishing && !Stack.Contains(activity))
                return;
            activity.IsFinishing = true;
            // The last activity of the task is stopped and destroyed only once the launcher is up, a moment later.
            var delay = Stack.Any(a => !a.IsFinishing) ? 0 : LauncherUpMillis;
            Looper.MainLooper.Post(() =>
            {
                if (!Stack.Contains(activity))
                    return;
                var wasTop = activity == Top;
                if (activity.State == ActivityState.Resumed)
                    activity.PerformPause();
                Stack.Remove(activity);
                if (wasTop && Top != null)
                {
                    if (activity.ResultTarget == Top && activity.ResultRequestCode >= 0)
                        Top.DeliverResult(activity.ResultRequestCode, activity.ResultCode, activity.ResultData);
                    BringUp(Top);
                }
                Destroy(activity);
            }, delay);
        }

        public static void FinishAll()
        {
            foreach (var activity in Stack.ToList())
                Finish(activity);
        }

        /// <summary>Resumes an activity that is back on top.</summary>
        private static void BringUp(Activity activity)
        {
            if (activity.State == ActivityState.Stopped)
                activity.PerformRestart();
            if (activity.State != ActivityState.Resumed)
                activity.PerformResume();
        }

        private static void Destroy(Activity activity)
        {
            activity.IsFinishing = true;
            Stack.Remove(activity);
            if (activity.State == ActivityState.Resumed)
                activity.PerformPause();
            if (activity.State == ActivityState.Paused || activity.State == ActivityState.Started || activity.State == ActivityState.Created)
            {
                if (activity.State != ActivityState.Created)
                    activity.PerformStop();
            }
            if (activity.State != ActivityState.Destroyed)
                activity.PerformDestroy();
        }

        /// <summary>Nobody is at the device to grant a permission: each request is answered Denied.</summary>
        public static void DenyPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = permissions.Select(_ => Permission.Denied).ToArray();
            Looper.MainLooper.Post(() => activity.DeliverPermissionsResult(requestCode, permissions, results));
        }

        public static void RaiseStateChanged(Activity activity, ActivityState state)
        {
            var app = Application.Current;
            foreach (var callback in app.LifecycleCallbacks.ToArray())
            {
                switch (state)
                {
                    case ActivityState.Created: callback.OnActivityCreated(activity, null); break;
                    case ActivityState.Started: callback.OnActivityStarted(activity); break;
                    case ActivityState.Resumed: callback.OnActivityResumed(activity); break;
                    case ActivityState.Paused: callback.OnActivityPaused(activity); break;
                    case ActivityState.Stopped: callback.OnActivityStopped(activity); break;
                    case ActivityState.Destroyed: callback.OnActivityDestroyed(activity); break;
                }
            }
            StateChanged?.Invoke(activity, state);
            if (state == ActivityState.Resumed)
                AndroidHost.RaiseNavigated(activity);
        }
    }
}
