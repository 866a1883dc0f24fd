// Stand-in for the Android host (Mono.Android): android.app.Application, the app's process-wide object.
// AndroidHost.StartApplication creates the app's subclass and runs its OnCreate, as Android does before the
// first activity.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    [Register("android/app/Application")]
    public class Application : ContextWrapper
    {
        private static Application _current;
        private readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
            _current ??= this;
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _current ??= this;
        }

        /// <summary>The application's context (the app's Application object).</summary>
        public static Android.Content.Context Context => Current;

        internal static Application Current
        {
            get => _current ??= new Application();
            set => _current = value;
        }

        /// <summary>
        /// ProcessName is the package name in this stub; on Android it is the process's own name,
        /// which a component's android:process setting can make differ.
        /// </summary>
        public static string ProcessName => Current.PackageName;

        public override Android.Content.Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
        }

        internal IReadOnlyList<IActivityLifecycleCallbacks> LifecycleCallbacks => _callbacks;

        [Register("android/app/Application$ActivityLifecycleCallbacks")]
        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState);

            void OnActivityDestroyed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState);

            void OnActivityStarted(Activity activity);

            void OnActivityStopped(Activity activity);
        }
    }
}

namespace Android.Content
{
    public enum TrimMemory
    {
        RunningModerate = 5,
        RunningLow = 10,
        RunningCritical = 15,
        UiHidden = 20,
        Background = 40,
        Moderate = 60,
        Complete = 80,
    }
}
