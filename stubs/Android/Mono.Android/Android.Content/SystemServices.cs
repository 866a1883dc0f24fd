// Stand-in for the Android host (Mono.Android): the system services a context hands out by name.
using System;
using Android.Content;
using Android.App;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
    internal static class SystemServices
    {
        private static readonly ClipboardManager Clipboard = new ClipboardManager();
        private static readonly WindowManager Windows = new WindowManager();

        public static Java.Lang.Object Get(Context context, string name)
        {
            switch (name)
            {
                case Context.LayoutInflaterService: return LayoutInflater.From(context);
                case Context.InputMethodService: return InputMethodManager.Instance;
                case Context.ClipboardService: return Clipboard;
                case Context.WindowService: return Windows;
                case Context.ActivityService: return ActivityManager.Instance;
                default: return null;
            }
        }

        /// <summary>
        /// Unlike Android, lookup by class knows no WindowManager and gives null for it, though
        /// lookup by name does return one. Each service here is one shared object for every
        /// context, not one per context.
        /// </summary>
        public static Java.Lang.Object Get(Context context, Java.Lang.Class serviceClass)
        {
            if (serviceClass.Type == typeof(InputMethodManager))
                return InputMethodManager.Instance;
            if (serviceClass.Type == typeof(ClipboardManager))
                return Clipboard;
            if (serviceClass.Type == typeof(ActivityManager))
                return ActivityManager.Instance;
            if (serviceClass.Type == typeof(LayoutInflater))
                return LayoutInflater.From(context);
            return null;
        }
    }
}

namespace Android.App
{
    using System.Collections.Generic;
    using Android.Runtime;

    [Register("android/app/ActivityManager")]
    public class ActivityManager : Java.Lang.Object
    {
        internal static readonly ActivityManager Instance = new ActivityManager();

        public static ActivityManager FromContext(Context context) => Instance;

        /// <summary>This app's one process.</summary>
        public IList<RunningAppProcessInfo> RunningAppProcesses =>
            new List<RunningAppProcessInfo> { new RunningAppProcessInfo { Pid = Android.OS.Process.MyPid(), ProcessName = Application.Context.PackageName } };

        [Register("android/app/ActivityManager$RunningAppProcessInfo")]
        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public int Pid { get; set; }

            public string ProcessName { get; set; }
        }
    }
}

namespace Android.Views.InputMethods
{
    using Android.OS;
    using Android.Runtime;

    /// <summary>The soft keyboard: there is none on this host; it keeps whether it was asked to show.</summary>
    [Register("android/view/inputmethod/InputMethodManager")]
    public class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();

        public static InputMethodManager FromContext(Context context) => Instance;

        /// <summary>Stand-in-only: whether the keyboard would be up.</summary>
        public bool IsKeyboardShown { get; private set; }

        public bool ShowSoftInput(View view, ShowFlags flags) => IsKeyboardShown = true;

        public bool ShowSoftInput(View view, ShowSoftInputFlags flags) => IsKeyboardShown = true;

        /// <summary>
        /// The window token and both flags are ignored: unlike Android, ImplicitOnly still hides a
        /// keyboard that was shown with Forced. The result is only whether IsKeyboardShown was true
        /// before.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var wasShown = IsKeyboardShown;
            IsKeyboardShown = false;
            return wasShown;
        }

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => IsKeyboardShown = !IsKeyboardShown;

        public void ToggleSoftInputFromWindow(IBinder windowToken, ShowSoftInputFlags showFlags, HideSoftInputFlags hideFlags) => IsKeyboardShown = !IsKeyboardShown;
    }

    [System.Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    [System.Flags]
    public enum ShowSoftInputFlags
    {
        None = 0,
        Implicit = 1,
        Forced = 2,
    }

    [System.Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    public enum ImeAction
    {
        ImeNull = 0,
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7,
    }

    [System.Flags]
    public enum ImeFlags
    {
        NoExtractUi = 268435456,
        NoFullscreen = 33554432,
    }
}
