// Stand-in for the Android host (Mono.Android): broadcast receivers and intent filters (nothing is
// broadcast on this host, so a registered receiver waits), the package manager and application info (this
// app alone is installed), the clipboard.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
    [Register("android/content/BroadcastReceiver")]
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }

    [Register("android/content/IntentFilter")]
    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action) => AddAction(action);

        public void AddAction(string action) => _actions.Add(action);
    }

    [Register("android/content/ClipboardManager")]
    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
    }

    [Register("android/content/ClipData")]
    public class ClipData : Java.Lang.Object
    {
        private ClipData(string label, string text)
        {
            Label = label;
            Text = text;
        }

        public string Label { get; }

        /// <summary>Stand-in-only: the plain text the clip holds.</summary>
        public string Text { get; }

        public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
    }
}

namespace Android.Content.PM
{
    [Register("android/content/pm/PackageManager")]
    public class PackageManager : Java.Lang.Object
    {

        /// <summary>The intent of the app's launcher activity ([Activity(MainLauncher = true)]).</summary>
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            // The package name is never used in the search in this stub. Any name gives this app's
            // launcher intent, whereas Android returns null for a package that is not installed.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (var type in types)
                {
                    var activity = (Android.App.ActivityAttribute)Attribute.GetCustomAttribute(type, typeof(Android.App.ActivityAttribute), false);
                    if (activity != null && activity.MainLauncher)
                        return new Intent(Intent.ActionMain).SetClass(null, type).SetPackage(packageName);
                }
            }
            return null;
        }
    }

    [Register("android/content/pm/PackageInfo")]
    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
    }

    [Register("android/content/pm/ResolveInfo")]
    public class ResolveInfo : Java.Lang.Object
    {
    }

    [Register("android/content/pm/ApplicationInfo")]
    public class ApplicationInfo : Java.Lang.Object
    {
        public ApplicationInfoFlags Flags { get; set; }

        /// <summary>
        /// The uid is a fixed number here. Android assigns each installed app its own uid.
        /// </summary>
        public int Uid { get; set; } = 10100;
    }

    [Flags]
    public enum ApplicationInfoFlags
    {
        Debuggable = 2,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
    }
}
