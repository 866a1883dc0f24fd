// Stand-in for the Android host: the part of Android that starts an app. Stand-in-only API, for the host
// program (stubs/AndroidHost) and tests:
//   AndroidHost.StartApplication()              creates the app's Application (its [Application] class, as Android
//                                               does) and runs its OnCreate on the calling thread, which becomes
//                                               the main thread;
//   AndroidHost.LaunchMain()                    starts the launcher activity ([Activity(MainLauncher = true)]) on
//                                               the main loop (Launch(type) starts a given one);
//   Looper.Loop() / Looper.RunUntilIdle() / Looper.RunUntil(...)  run the main loop;
//   AndroidHost.PressBack() / PressHome(s)        the back button, the home button (back after s seconds);
//   AndroidHost.OpenLink(url)                    a link tapped outside the app; CurrentActivity, Activities;
//   AndroidHost.TapNotification(url)             a tapped notification of the app's push service with that link;
//   the app's process ending (Runtime.Exit) drops its work, activities and dialogs; Android starts it again
//   in place (a new Application, its OnCreate) for the activities it started just before, else the main loop ends;
//   AndroidHost.Navigated                        raised with each activity and fragment that is resumed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui.ApplicationModel;

namespace Android.App
{
    public static class AndroidHost
    {
        /// <summary>Raised on the main loop with each activity and each fragment that comes to the front (is resumed).</summary>
        public static event Action<Java.Lang.Object> Navigated;

        public static Activity CurrentActivity => ActivityStack.Top;

        public static IReadOnlyList<Activity> Activities => ActivityStack.Activities;

        /// <summary>The app's res/ folder (layouts and values); by default AppContext.BaseDirectory/res.</summary>
        public static string ResourceDirectory
        {
            get => Android.Content.Res.ResourceTable.ResourceDirectory;
            set => Android.Content.Res.ResourceTable.ResourceDirectory = value;
        }

        /// <summary>The app's live process; what an ended one started (its handlers, its requests) no longer runs.</summary>
        internal static object Process { get; private set; }

        /// <summary>Creates the app's [Application] class (found in the loaded assemblies) and runs its OnCreate.</summary>
        public static Application StartApplication()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (var type in types)
                {
                    if (typeof(Application).IsAssignableFrom(type) && type.GetCustomAttribute<ApplicationAttribute>(false) != null)
                        return StartApplication(type);
                }
            }
            throw new InvalidOperationException("No [Application] class in the loaded assemblies");
        }

        /// <summary>Creates the app's Application subclass and runs its OnCreate on the calling thread (the main thread).</summary>
        public static Application StartApplication(Type applicationType)
        {
            Looper.PrepareMainLooper();
            // A new process: nothing of an earlier one is queued or on the screen, or answered.
            Process = new object();
            Looper.MainLooper.Remove((_, token) => token != HostTouches.Screen);
            ActivityStack.Clear();
            Dialog.Showing.Clear();
            Microsoft.Maui.ApplicationModel.Platform.Reset();
            var constructor = applicationType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            var app = constructor != null
                ? (Application)constructor.Invoke(null)
                : (Application)applicationType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null)
                    .Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer });
            Application.Current = app;
            app.OnCreate();
            return app;
        }

        /// <summary>Starts the app's launcher activity ([Activity(MainLauncher = true)]) as the launcher does.</summary>
        public static void LaunchMain()
        {
            var intent = Application.Context.PackageManager.GetLaunchIntentForPackage(Application.Context.PackageName)
                ?? throw new InvalidOperationException("No [Activity(MainLauncher = true)] class in the loaded assemblies");
            Launch(intent.Component.Type, intent);
        }

        /// <summary>Starts an activity as the launcher does (a new task); it is created when the main loop runs.</summary>
        public static void Launch(Type activityType, Intent intent = null)
        {
            intent ??= new Intent(Intent.ActionMain);
            intent.SetClass(Application.Context, activityType).AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }

        /// <summary>The back button, on the main loop: the dialog on top if one is up, else the current activity's OnBackPressed.</summary>
        public static void PressBack() => Looper.MainLooper.Post(() =>
        {
            if (HostDisplay.Dialogs.Count > 0)
                HostDisplay.Dialogs[HostDisplay.Dialogs.Count - 1].PerformBack();
            else
                CurrentActivity?.OnBackPressed();
        });

        /// <summary>
        /// The home button, then the app's icon after that many seconds, on the main loop: the current activity
        /// goes to the background (paused, stopped) and comes back (restarted, resumed).
        /// </summary>
        public static void PressHome(double seconds) => Looper.MainLooper.Post(() =>
        {
            var activity = CurrentActivity;
            if (activity?.State != ActivityState.Resumed)
                return;
            activity.PerformPause();
            activity.PerformStop();
            Looper.MainLooper.Post(() =>
            {
                if (activity == CurrentActivity && activity.State == ActivityState.Stopped)
                {
                    activity.PerformRestart();
                    activity.PerformResume();
                }
            }, (long)(seconds * 1000));
        });

        /// <summary>A link tapped outside the app (a message, a browser): Android hands it to the activity whose intent filter takes it.</summary>
        public static void OpenLink(string url) =>
            Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)).AddFlags(ActivityFlags.NewTask));

        /// <summary>
        /// A tapped notification of the app's push service carrying that link: Android hands the intent its tap
        /// holds (the push's unique key and its link) to the app's own receiver of it (not exported, with no
        /// intent filter), which opens the app.
        /// </summary>
        public static void TapNotification(string url)
        {
            var receiver = Application.Current.GetType().Assembly.GetTypes().First(type => typeof(BroadcastReceiver).IsAssignableFrom(type)
                && type.GetCustomAttribute<BroadcastReceiverAttribute>(false) is { Exported: false } && type.GetCustomAttribute<IntentFilterAttribute>(false) == null);
            var intent = new Intent(Application.Context, receiver).PutExtra("messageUniqueKey", Guid.NewGuid().ToString()).PutExtra("clickUrl", url);
            ((BroadcastReceiver)Activator.CreateInstance(receiver)).OnReceive(Application.Context, intent);
        }

        /// <summary>
        /// The app's process ends (Runtime.Exit, JavaSystem.Exit): its queued work goes (the touch screen's
        /// stays). Android starts the process again for the activities it started just before (a restart: a
        /// new Application and its OnCreate, then those activities, with the same data); with none, the app
        /// is closed and the main loop ends.
        /// </summary>
        internal static void EndProcess()
        {
            var starting = ActivityStack.TakeStarting();
            Looper.MainLooper.Remove((_, token) => token != HostTouches.Screen);
            if (starting.Count == 0)
            {
                Looper.MainLooper.Quit();
                return;
            }
            Looper.MainLooper.Post(() =>
            {
                Console.WriteLine("[Android] the app's process has ended; Android starts it again");
                StartApplication(Application.Current.GetType());
                foreach (var intent in starting)
                    Application.Context.StartActivity(intent);
            });
        }

        internal static void RaiseNavigated(Java.Lang.Object screen)
        {
            HostTouches.Changed();
            Navigated?.Invoke(screen);
        }
    }
}
