// Stand-in for the Android host (Mono.Android): android.content.Intent, a request to start an activity (by
// class) or to have another app act (by action and data). Context.StartActivity reads it.
using System;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    [Register("android/content/Intent")]
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionCloseSystemDialogs = "android.intent.action.CLOSE_SYSTEM_DIALOGS";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent()
        {
        }

        public Intent(string action) => Action = action;

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type) => SetClass(packageContext, type);

        /// <summary>
        /// Categories and the selector are not copied in this stub. Android's copy constructor
        /// copies them too.
        /// </summary>
        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Flags = other.Flags;
            ComponentType = other.ComponentType;
            Package = other.Package;
            if (other.Extras != null)
                _extras = new Bundle(other.Extras);
        }

        private Bundle _extras;

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public ActivityFlags Flags { get; set; }

        public string Package { get; private set; }

        /// <summary>Stand-in-only: the activity class this intent names, if any.</summary>
        public Type ComponentType { get; private set; }

        public Bundle Extras => _extras;

        public ComponentName Component
        {
            get => ComponentType == null ? null : new ComponentName(null, ComponentType);
            set => ComponentType = value?.Type;
        }

        private Bundle ExtrasForWrite => _extras ??= new Bundle();

        public Intent SetClass(Context packageContext, Type type)
        {
            ComponentType = type;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        /// <summary>Stand-in-only: the categories added.</summary>
        public System.Collections.Generic.ISet<string> Categories { get; } = new System.Collections.Generic.HashSet<string>();

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        /// <summary>Stand-in-only: the selector intent, if any.</summary>
        public Intent Selector { get; private set; }

        public void SetSelector(Intent selector) => Selector = selector;

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            ExtrasForWrite.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            ExtrasForWrite.PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            ExtrasForWrite.PutLong(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            ExtrasForWrite.PutBoolean(name, value);
            return this;
        }

        public Intent PutExtra(string name, Bundle value)
        {
            ExtrasForWrite.PutBundle(name, value);
            return this;
        }

        public Intent PutExtras(Bundle extras)
        {
            if (extras != null)
                ExtrasForWrite.PutAll(extras);
            return this;
        }

        public Intent PutExtras(Intent src) => PutExtras(src?.Extras);

        public string GetStringExtra(string name) => _extras?.GetString(name);

        public int GetIntExtra(string name, int defaultValue) => _extras?.GetInt(name, defaultValue) ?? defaultValue;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.ExtrasForWrite.PutString(ExtraTitle, title);
            chooser.Target = target;
            return chooser;
        }

        /// <summary>Stand-in-only: the intent a chooser offers.</summary>
        public Intent Target { get; private set; }

        /// <summary>
        /// No launcher category is added in this stub. Android's version also adds
        /// CATEGORY_LAUNCHER.
        /// </summary>
        public static Intent MakeRestartActivityTask(ComponentName mainActivity) =>
            new Intent(ActionMain) { ComponentType = mainActivity?.Type, Flags = ActivityFlags.NewTask | ActivityFlags.ClearTask };

        /// <summary>
        /// The flags are ignored and the whole string becomes the data of a VIEW intent. So an
        /// "intent:" URI is not parsed into its action, component or extras as it would be on
        /// Android.
        /// </summary>
        public static Intent ParseUri(string uri, IntentUriType flags) => new Intent(ActionView, Android.Net.Uri.Parse(uri));

        public override string ToString() => $"Intent {{ act={Action} dat={Data} cmp={ComponentType?.Name} flg={Flags} }}";
    }

    [Register("android/content/ComponentName")]
    public sealed class ComponentName : Java.Lang.Object
    {
        /// <summary>
        /// The context is ignored, so no package is recorded, unlike Android's ComponentName.
        /// </summary>
        public ComponentName(Context context, Type type) => Type = type;

        public Type Type { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        MultipleTask = 0x8000000,
        ClearTop = 0x4000000,
        ForwardResult = 0x2000000,
        PreviousIsTop = 0x1000000,
        ExcludeFromRecents = 0x800000,
        BroughtToFront = 0x400000,
        ResetTaskIfNeeded = 0x200000,
        LaunchedFromHistory = 0x100000,
        ClearWhenTaskReset = 0x80000,
        NewDocument = 0x80000,
        NoUserAction = 0x40000,
        ReorderToFront = 0x20000,
        NoAnimation = 0x10000,
        ClearTask = 0x8000,
        TaskOnHome = 0x4000,
    }

    [Flags]
    public enum IntentUriType
    {
        None = 0,
        Scheme = 1,
        AndroidAppScheme = 2,
        AllowUnsafe = 4,
    }
}
