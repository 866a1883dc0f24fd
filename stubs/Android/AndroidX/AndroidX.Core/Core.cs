// Stand-in for the Android host (AndroidX Core: androidx.core.*): the static *Compat helpers the app calls.
// On Android they smooth over API levels; here each one calls the stand-in's framework member directly.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.Runtime;
using Android.Text;
using Android.Widget;

namespace AndroidX.Core.Content
{
    [Register("androidx/core/content/ContextCompat")]
    public class ContextCompat : Java.Lang.Object
    {
        public static int GetColor(Context context, int id) => context.GetColor(id).ToArgb();

        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);

        public static ColorStateList GetColorStateList(Context context, int id) => context.Resources.GetColorStateList(id, context.Theme);

        public static Permission CheckSelfPermission(Context context, string permission) =>
            context is Android.App.Activity activity ? activity.CheckSelfPermission(permission) : Permission.Denied;

        public static Java.Lang.Object GetSystemService(Context context, Java.Lang.Class serviceClass) => context.GetSystemService(serviceClass);

        /// <summary>Runs each task on the main loop.</summary>
        public static Java.Util.Concurrent.IExecutor GetMainExecutor(Context context) => MainExecutor.Instance;

        private sealed class MainExecutor : Java.Lang.Object, Java.Util.Concurrent.IExecutor
        {
            internal static readonly MainExecutor Instance = new MainExecutor();

            public void Execute(Java.Lang.IRunnable command) => new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(command.Run);
        }
    }
}

namespace AndroidX.Core.Content.Resources
{
    [Register("androidx/core/content/res/ResourcesCompat")]
    public sealed class ResourcesCompat : Java.Lang.Object
    {
        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id, theme);

        /// <summary>A res/font resource: the typeface of that family name.</summary>
        public static Typeface GetFont(Context context, int id) =>
            Typeface.Create(context.Resources.GetResourceEntryName(id), TypefaceStyle.Normal);
    }
}

namespace AndroidX.Core.Text
{
    [Register("androidx/core/text/HtmlCompat")]
    public sealed class HtmlCompat : Java.Lang.Object
    {
        public const int FromHtmlModeLegacy = 0;

        public static ISpanned FromHtml(string source, int flags) => Html.FromHtml(source, flags);
    }
}

namespace AndroidX.Core.Widget
{
    [Register("androidx/core/widget/TextViewCompat")]
    public sealed class TextViewCompat : Java.Lang.Object
    {
        public static void SetTextAppearance(TextView textView, int resId) => textView.SetTextAppearance(resId);
    }
}

namespace AndroidX.Core.App
{
    /// <summary>The notification manager: this host shows no notifications, so there is nothing to cancel.</summary>
    [Register("androidx/core/app/NotificationManagerCompat")]
    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        private NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public bool AreNotificationsEnabled() => true;

        public void Cancel(int id)
        {
        }
    }
}

namespace AndroidX.Core.Location
{
    /// <summary>This host has no location provider: location is off.</summary>
    [Register("androidx/core/location/LocationManagerCompat")]
    public sealed class LocationManagerCompat : Java.Lang.Object
    {
        public static bool IsLocationEnabled(LocationManager locationManager) => false;
    }
}
