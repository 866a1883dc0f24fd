// Stand-in for the Android host (AndroidX Activity / Core): ComponentActivity, the activity with a
// Lifecycle, a ViewModelStore and an OnBackPressedDispatcher. Its Lifecycle follows the activity's steps
// (ON_CREATE after OnCreate ... ON_PAUSE before OnPause ...); back goes to the enabled back callbacks,
// the last added first, and without one finishes the activity.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using AndroidX.Lifecycle;

namespace AndroidX.Core.App
{
    [Register("androidx/core/app/ComponentActivity")]
    public class ComponentActivity : Android.App.Activity, ILifecycleOwner
    {
        private LifecycleRegistry _lifecycle;

        public ComponentActivity()
        {
        }

        protected ComponentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Lifecycle.Lifecycle Lifecycle => Registry;

        internal LifecycleRegistry Registry => _lifecycle ??= new LifecycleRegistry(this);

        internal override void PerformCreate(Bundle savedInstanceState)
        {
            base.PerformCreate(savedInstanceState);
            Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnCreate);
            AfterCreate();
        }

        internal override void PerformStart()
        {
            base.PerformStart();
            Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnStart);
            AfterStart();
        }

        internal override void PerformResume()
        {
            base.PerformResume();
            Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnResume);
            AfterResume();
        }

        internal override void PerformPause()
        {
            BeforePause();
            Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnPause);
            base.PerformPause();
        }

        internal override void PerformStop()
        {
            BeforeStop();
            Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnStop);
            base.PerformStop();
        }

        internal override void PerformDestroy()
        {
            BeforeDestroy();
            Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnDestroy);
            base.PerformDestroy();
        }

        // Hooks for FragmentActivity, which moves its fragments with the activity.
        internal virtual void AfterCreate()
        {
        }

        internal virtual void AfterStart()
        {
        }

        internal virtual void AfterResume()
        {
        }

        internal virtual void BeforePause()
        {
        }

        internal virtual void BeforeStop()
        {
        }

        internal virtual void BeforeDestroy()
        {
        }
    }
}

namespace AndroidX.Activity
{
    [Register("androidx/activity/ComponentActivity")]
    public class ComponentActivity : AndroidX.Core.App.ComponentActivity, IViewModelStoreOwner, IOnBackPressedDispatcherOwner
    {
        private ViewModelStore _viewModelStore;
        private OnBackPressedDispatcher _dispatcher;

        public ComponentActivity()
        {
        }

        protected ComponentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ViewModelStore ViewModelStore => _viewModelStore ??= new ViewModelStore();

        public OnBackPressedDispatcher OnBackPressedDispatcher => _dispatcher ??= new OnBackPressedDispatcher(() => base.OnBackPressed());

        public override void OnBackPressed() => OnBackPressedDispatcher.OnBackPressed();

        internal override void BeforeDestroy()
        {
            base.BeforeDestroy();
            // This stub clears the store on every destroy. AndroidX's ComponentActivity keeps the
            // store when the activity is destroyed for a configuration change, so view models
            // survive a rotation there but not here.
            _viewModelStore?.Clear();
        }
    }

    [Register("androidx/activity/OnBackPressedDispatcherOwner")]
    public interface IOnBackPressedDispatcherOwner : ILifecycleOwner
    {
        OnBackPressedDispatcher OnBackPressedDispatcher { get; }
    }

    [Register("androidx/activity/OnBackPressedDispatcher")]
    public sealed class OnBackPressedDispatcher : Java.Lang.Object
    {
        private readonly Action _fallback;
        private readonly List<OnBackPressedCallback> _callbacks = new List<OnBackPressedCallback>();

        public OnBackPressedDispatcher(Action fallbackOnBackPressed) => _fallback = fallbackOnBackPressed;

        public void AddCallback(OnBackPressedCallback onBackPressedCallback)
        {
            _callbacks.Add(onBackPressedCallback);
            onBackPressedCallback.Removed += () => _callbacks.Remove(onBackPressedCallback);
        }

        /// <summary>The callback is removed when the owner is destroyed, and is active only while the owner is started.</summary>
        public void AddCallback(ILifecycleOwner owner, OnBackPressedCallback onBackPressedCallback)
        {
            if (owner.Lifecycle.CurrentState == Lifecycle.Lifecycle.State.Destroyed)
                return;
            // The callback joins the list at once and keeps that place. In AndroidX it is taken
            // off when the owner stops and added again, at the end, each time the owner starts, so
            // the callback whose owner started last is asked first.
            AddCallback(onBackPressedCallback);
            onBackPressedCallback.Owner = owner;
            owner.Lifecycle.AddObserver(new RemoveOnDestroy(onBackPressedCallback));
        }

        public void OnBackPressed()
        {
            for (var i = _callbacks.Count - 1; i >= 0; i--)
            {
                var callback = _callbacks[i];
                if (callback.Enabled && (callback.Owner == null || callback.Owner.Lifecycle.CurrentState.IsAtLeast(Lifecycle.Lifecycle.State.Started)))
                {
                    callback.HandleOnBackPressed();
                    return;
                }
            }
            _fallback?.Invoke();
        }

        private sealed class RemoveOnDestroy : Java.Lang.Object, ILifecycleEventObserver
        {
            private readonly OnBackPressedCallback _callback;

            public RemoveOnDestroy(OnBackPressedCallback callback) => _callback = callback;

            public void OnStateChanged(ILifecycleOwner source, Lifecycle.Lifecycle.Event e)
            {
                if (e == Lifecycle.Lifecycle.Event.OnDestroy)
                    _callback.Remove();
            }
        }
    }

    [Register("androidx/activity/OnBackPressedCallback")]
    public abstract class OnBackPressedCallback : Java.Lang.Object
    {
        protected OnBackPressedCallback(bool enabled) => Enabled = enabled;

        public bool Enabled { get; set; }

        internal ILifecycleOwner Owner { get; set; }

        internal event Action Removed;

        public abstract void HandleOnBackPressed();

        public void Remove() => Removed?.Invoke();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Remove();
            base.Dispose(disposing);
        }
    }
}
