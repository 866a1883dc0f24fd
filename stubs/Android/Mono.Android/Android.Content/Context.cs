// Stand-in for the Android host (Mono.Android): android.content.Context and ContextWrapper, the app's view
// of its environment: resources (read from the app's res/ files, see Resources), system services, starting
// activities (through the stand-in's activity stack, see Android.App.ActivityStack).
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Content
{
    [Register("android/content/Context")]
    public abstract class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string WindowService = "window";
        public const string ActivityService = "activity";

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Resources Resources => Resources.System;

        public virtual Context ApplicationContext => Application.Context;

        public virtual string PackageName => "lanmerio.android";

        public virtual PackageManager PackageManager { get; } = new PackageManager();

        public virtual ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo();

        public virtual AssetManager Assets { get; } = new AssetManager();

        public virtual Java.Lang.ClassLoader ClassLoader => Java.Lang.ClassLoader.SystemClassLoader;

        /// <summary>
        /// Each read makes a new Theme in this stub. Android returns the same theme object for a
        /// context.
        /// </summary>
        public virtual Resources.Theme Theme => Resources.NewTheme();

        public virtual void StartActivity(Intent intent) => ActivityStack.Start(this, intent, null);

        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));

        /// <summary>
        /// Here the intent is only written to the console and no receiver is called. Android
        /// delivers it to the receivers whose filters match.
        /// </summary>
        public virtual void SendBroadcast(Intent intent) => Console.WriteLine($"[Android] broadcast {intent}");

        public virtual Java.Lang.Object GetSystemService(string name) => SystemServices.Get(this, name);

        public Java.Lang.Object GetSystemService(Java.Lang.Class serviceClass) => SystemServices.Get(this, serviceClass);

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public string GetText(int resId) => Resources.GetText(resId);

        public Java.Lang.ICharSequence GetTextFormatted(int resId) => Resources.GetTextFormatted(resId);

        public Android.Graphics.Color GetColor(int id) => Resources.GetColor(id, Theme);

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id, Theme);

        public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(this, null, attrs);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(this, set, attrs);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(this, set, attrs);

        /// <summary>
        /// The style resource id is ignored in this stub.
        /// </summary>
        public TypedArray ObtainStyledAttributes(int resid, int[] attrs) => new TypedArray(this, null, attrs);
    }

    [Register("android/content/ContextWrapper")]
    public class ContextWrapper : Context
    {
        /// <summary>
        /// Members are not forwarded to the base context in this stub. Resources, services and the
        /// rest come from Context's own defaults, whereas Android's ContextWrapper delegates every
        /// call to the base.
        /// </summary>
        public ContextWrapper(Context baseContext) => BaseContext = baseContext;

        protected ContextWrapper()
        {
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context BaseContext { get; private set; }
    }
}

namespace Android.Views
{
    [Register("android/view/ContextThemeWrapper")]
    public class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        /// <summary>
        /// The theme resource id is ignored in this stub.
        /// </summary>
        public ContextThemeWrapper(Android.Content.Context baseContext, int themeResId) : base(baseContext)
        {
        }

        protected ContextThemeWrapper()
        {
        }

        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
