// Stand-in for the Android host (Mono.Android): android.app.Activity. The stand-in's activity stack
// (ActivityStack) creates it and drives its life: OnCreate, OnStart, OnResume when started; OnPause,
// OnStop, OnDestroy when finished or backed out of; the one below is then resumed. Its window's decor view
// holds the content view that SetContentView inflates from the app's layout.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Microsoft.Maui.ApplicationModel;

namespace Android.App
{
    /// <summary>
    /// Activity's life runs through the internal Perform methods, which the activity stack calls in
    /// order: each sets State, runs the matching On hooks, then raises the state change. Results,
    /// new intents and permission answers arrive through the Deliver methods.
    /// </summary>
    [Register("android/app/Activity")]
    public class Activity : ContextThemeWrapper
    {
        public const int ResultCanceled = 0;

        private Window _window;
        private readonly Dictionary<int, Action<Result, Intent>> _resultCallbacks = new Dictionary<int, Action<Result, Intent>>();

        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Intent Intent { get; set; }

        public Application Application => Application.Current;

        public override Context ApplicationContext => Application.Context;

        public Window Window => _window ??= new Window(this);

        public IWindowManager WindowManager { get; } = new WindowManager();

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public View CurrentFocus => Window.CurrentFocus;

        public virtual string Title { get; set; }

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed { get; internal set; }

        public Activity Parent => null;

        /// <summary>Stand-in-only: the last step of its life the activity went through (null: not created yet).</summary>
        public ActivityState? State { get; internal set; }

        internal int ResultCode { get; private set; } = ResultCanceled;

        internal Intent ResultData { get; private set; }

        internal Activity ResultTarget { get; set; }

        internal int ResultRequestCode { get; set; } = -1;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPostResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        public virtual void OnAttachedToWindow()
        {
        }

        public virtual void OnUserInteraction()
        {
        }

        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            OnUserInteraction();
            return Window.Callback.DispatchTouchEvent(ev);
        }

        public virtual bool DispatchKeyEvent(KeyEvent e) => Window.SuperDispatchKeyEvent(e);

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                Looper.MainLooper.Post(action);
        }

        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);

        public virtual void Finish() => ActivityStack.Finish(this);

        public void FinishAffinity() => ActivityStack.FinishAll();

        /// <summary>
        /// Recreate does nothing in this stub. Android destroys the activity and creates it again.
        /// </summary>
        public void Recreate()
        {
        }

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = (int)resultCode;
            ResultData = data;
        }

        public void StartActivityForResult(Intent intent, int requestCode) => ActivityStack.Start(this, intent, null, requestCode);

        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        /// <summary>
        /// No dialog is shown in this stub: every permission is answered Denied on the main loop.
        /// Android asks the user.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) =>
            ActivityStack.DenyPermissions(this, permissions, requestCode);

        /// <summary>
        /// Always false in this stub. Android gives true after the user has denied the permission
        /// without choosing not to be asked again.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        /// <summary>
        /// Always Denied in this stub, even for a permission Android would report as granted.
        /// </summary>
        public Permission CheckSelfPermission(string permission) => Permission.Denied;

        /// <summary>The fragments waiting for the result of an activity they started, by request code (AndroidX's FragmentActivity hands it to them).</summary>
        internal Dictionary<int, Action<int, Intent>> FragmentResults { get; } = new();

        internal void DeliverResult(int requestCode, int resultCode, Intent data)
        {
            if (FragmentResults.Remove(requestCode, out var fragment))
                fragment(resultCode, data);
            else
                OnActivityResult(requestCode, (Result)resultCode, data);
        }

        internal void DeliverNewIntent(Intent intent)
        {
            Intent = intent;
            OnNewIntent(intent);
        }

        internal void DeliverPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) =>
            OnRequestPermissionsResult(requestCode, permissions, grantResults);

        // The steps of the activity's life, in the order Android runs them. AndroidX's ComponentActivity
        // overrides the Dispatch hooks to move its Lifecycle and fragments along.
        internal virtual void PerformCreate(Bundle savedInstanceState)
        {
            State = ActivityState.Created;
            OnCreate(savedInstanceState);
            OnPostCreate(savedInstanceState);
            Window.Attach();
            ActivityStack.RaiseStateChanged(this, ActivityState.Created);
        }

        internal virtual void PerformStart()
        {
            State = ActivityState.Started;
            OnStart();
            ActivityStack.RaiseStateChanged(this, ActivityState.Started);
        }

        internal void PerformRestart()
        {
            OnRestart();
            PerformStart();
        }

        internal virtual void PerformResume()
        {
            State = ActivityState.Resumed;
            OnResume();
            OnPostResume();
            ActivityStack.RaiseStateChanged(this, ActivityState.Resumed);
        }

        internal virtual void PerformPause()
        {
            State = ActivityState.Paused;
            OnPause();
            ActivityStack.RaiseStateChanged(this, ActivityState.Paused);
        }

        internal virtual void PerformStop()
        {
            State = ActivityState.Stopped;
            OnStop();
            ActivityStack.RaiseStateChanged(this, ActivityState.Stopped);
        }

        internal virtual void PerformDestroy()
        {
            State = ActivityState.Destroyed;
            OnDestroy();
            Window.Detach();
            IsDestroyed = true;
            ActivityStack.RaiseStateChanged(this, ActivityState.Destroyed);
        }
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }
}
