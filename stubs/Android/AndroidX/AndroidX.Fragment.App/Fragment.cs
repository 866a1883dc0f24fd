// Stand-in for the Android host (AndroidX Fragment): androidx.fragment.app.Fragment. Its fragment manager
// drives its life (see FragmentManager): OnAttach, OnCreate, OnCreateView (the view goes into its
// container), OnViewCreated, OnStart, OnResume, and on the way down OnPause, OnStop, OnDestroyView,
// OnDestroy, OnDetach; Lifecycle and ViewLifecycleOwner follow, and so does its child fragment manager.
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Lifecycle;

namespace AndroidX.Fragment.App
{
    internal enum FragmentState
    {
        Initializing = 0,
        Attached = 1,
        Created = 2,
        ViewCreated = 3,
        Started = 4,
        Resumed = 5,
    }

    [Register("androidx/fragment/app/Fragment")]
    public class Fragment : Java.Lang.Object, ILifecycleOwner, IViewModelStoreOwner
    {
        private LifecycleRegistry _lifecycle;
        private ViewLifecycle _viewLifecycle;
        private FragmentManager _childFragmentManager;
        private ViewModelStore _viewModelStore;
        private Bundle _arguments;
        private readonly int _contentLayoutId;

        public Fragment()
        {
        }

        public Fragment(int contentLayoutId) => _contentLayoutId = contentLayoutId;

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal FragmentState State { get; set; } = FragmentState.Initializing;

        internal FragmentManager Manager { get; set; }

        internal bool Added { get; set; }

        internal bool Detached { get; set; }

        internal bool Removing { get; set; }

        internal bool Hidden { get; set; }

        internal int ContainerId { get; set; }

        internal bool InLayout { get; set; }

        public Bundle Arguments
        {
            get => _arguments;
            set
            {
                // Manager.IsStateSaved is always false in this stub, so unlike AndroidX, arguments
                // can still be set on an added fragment after its host has saved state.
                if (Manager != null && Manager.IsStateSaved)
                    throw new Java.Lang.IllegalStateException("Fragment already added and state has been saved");
                _arguments = value;
            }
        }

        public string Tag { get; internal set; }

        public int Id => ContainerId;

        public FragmentActivity Activity => Manager?.HostActivity;

        public Context Context => Manager?.HostActivity;

        public Java.Lang.Object Host => Manager?.HostActivity;

        public Resources Resources => RequireContext().Resources;

        public View View { get; private set; }

        public Fragment ParentFragment => Manager?.ParentFragment;

        public FragmentManager ParentFragmentManager =>
            Manager ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not associated with a fragment manager.");

        /// <summary>The deprecated name of ParentFragmentManager (null when not added).</summary>
        public FragmentManager FragmentManager => Manager;

        public FragmentManager ChildFragmentManager
        {
            get
            {
                if (Manager == null && State == FragmentState.Initializing)
                    throw new Java.Lang.IllegalStateException($"Fragment {this} has not been attached yet.");
                if (_childFragmentManager == null)
                {
                    // A new child manager takes its fragment's current state (Created while its view is made).
                    _childFragmentManager = new FragmentManager(null, this);
                    if (State > FragmentState.Initializing)
                        _childFragmentManager.MoveHostTo(State == FragmentState.ViewCreated && View == null ? FragmentState.Created : State);
                }
                return _childFragmentManager;
            }
        }

        internal FragmentManager ChildManagerIfAny => _childFragmentManager;

        /// <summary>
        /// Calls OnGetLayoutInflater on each read; AndroidX caches the inflater until the fragment
        /// is detached.
        /// </summary>
        public LayoutInflater LayoutInflater => OnGetLayoutInflater(null);

        public Lifecycle.Lifecycle Lifecycle => Registry;

        internal LifecycleRegistry Registry => _lifecycle ??= new LifecycleRegistry(this);

        public ILifecycleOwner ViewLifecycleOwner =>
            _viewLifecycle ?? throw new Java.Lang.IllegalStateException("Can't access the Fragment View's LifecycleOwner when getView() is null i.e., before onCreateView() or after onDestroyView()");

        public ViewModelStore ViewModelStore => _viewModelStore ??= new ViewModelStore();

        public bool IsAdded => Manager != null && Added;

        public bool IsHidden => Hidden;

        public bool IsResumed => State == FragmentState.Resumed;

        public bool IsStateSaved => Manager?.IsStateSaved ?? false;

        public bool IsVisible => IsAdded && !IsHidden && View != null && View.IsAttachedToWindow && View.Visibility == ViewStates.Visible;

        public Fragment TargetFragment { get; private set; }

        public int TargetRequestCode { get; private set; }

        /// <summary>
        /// Stores the target without AndroidX's checks that it shares this fragment's manager and
        /// forms no target cycle.
        /// </summary>
        public void SetTargetFragment(Fragment fragment, int requestCode)
        {
            TargetFragment = fragment;
            TargetRequestCode = requestCode;
        }

        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to an activity.");

        public Context RequireContext() => Context ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to a context.");

        public View RequireView() => View ?? throw new Java.Lang.IllegalStateException($"Fragment {this} did not return a View from onCreateView() or this was called before onCreateView().");

        public Fragment RequireParentFragment() => ParentFragment ?? throw new Java.Lang.IllegalStateException($"Fragment {this} is not a child Fragment, it is directly attached to {Context}");

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public void StartActivity(Intent intent) => RequireContext().StartActivity(intent);

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            RequireActivity().FragmentResults[requestCode] = (resultCode, data) => OnActivityResult(requestCode, resultCode, data);
            RequireActivity().StartActivityForResult(intent, requestCode);
        }

        /// <summary>Nobody is at the device to grant a permission: the answer is Denied, on the main loop.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = Array.ConvertAll(permissions, _ => Permission.Denied);
            Looper.MainLooper.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        /// <summary>
        /// Always false; AndroidX asks the host activity.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnAttach(Android.App.Activity activity)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState) => LayoutInflater.From(RequireContext());

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) =>
            _contentLayoutId != 0 ? inflater.Inflate(_contentLayoutId, container, false) : null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnViewStateRestored(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnHiddenChanged(bool hidden)
        {
        }

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public override string ToString() => $"{GetType().Name}{{{(Tag != null ? " tag=" + Tag : string.Empty)}{(ContainerId != 0 ? " id=0x" + ContainerId.ToString("x") : string.Empty)} }}";

        // The steps the fragment manager runs, in AndroidX's order.
        internal void PerformAttach(Context context)
        {
            // OnAttach(Activity) runs even when an override of OnAttach(Context) skips base; in
            // AndroidX it is the base OnAttach(Context) that calls it.
            OnAttach(context);
            if (context is Android.App.Activity activity)
                OnAttach(activity);
        }

        internal virtual void PerformCreate()
        {
            // OnCreate and the other callbacks get a null savedInstanceState: this stub saves and
            // restores no state.
            OnCreate(null);
            Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnCreate);
        }

        internal virtual void PerformCreateView(ViewGroup container)
        {
            var inflater = OnGetLayoutInflater(null);
            _viewLifecycle = new ViewLifecycle();
            var view = OnCreateView(inflater, container, null);
            if (view == null)
            {
                _viewLifecycle = null;
                return;
            }
            View = view;
            if (container != null)
            {
                if (view.Parent is ViewGroup oldParent)
                    oldParent.RemoveView(view);
                container.AddView(view);
            }
            if (Hidden)
                view.Visibility = ViewStates.Gone;
            OnViewCreated(view, null);
            _viewLifecycle.Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnCreate);
        }

        internal virtual void PerformActivityCreated()
        {
            OnActivityCreated(null);
            OnViewStateRestored(null);
        }

        internal virtual void PerformStart()
        {
            OnStart();
            Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnStart);
            _viewLifecycle?.Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnStart);
        }

        internal virtual void PerformResume()
        {
            OnResume();
            Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnResume);
            _viewLifecycle?.Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnResume);
        }

        internal virtual void PerformPause()
        {
            _viewLifecycle?.Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnPause);
            Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnPause);
            OnPause();
        }

        internal virtual void PerformStop()
        {
            _viewLifecycle?.Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnStop);
            Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnStop);
            OnStop();
        }

        internal virtual void PerformDestroyView()
        {
            if (_viewLifecycle != null && _viewLifecycle.Registry.CurrentState != AndroidX.Lifecycle.Lifecycle.State.Initialized)
                _viewLifecycle.Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnDestroy);
            OnDestroyView();
            if (View?.Parent is ViewGroup parent)
                parent.RemoveView(View);
            View = null;
            _viewLifecycle = null;
        }

        internal virtual void PerformDestroy()
        {
            Registry.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnDestroy);
            OnDestroy();
            _viewModelStore?.Clear();
        }

        internal void PerformDetach()
        {
            OnDetach();
            _childFragmentManager = null;
            _lifecycle = null;
        }

        internal void PerformHiddenChanged(bool hidden)
        {
            if (View != null)
                View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            OnHiddenChanged(hidden);
        }

        [Register("androidx/fragment/app/Fragment$InstantiationException")]
        public class InstantiationException : Java.Lang.RuntimeException
        {
            public InstantiationException(string msg, System.Exception cause) : base(msg, cause)
            {
            }
        }

        /// <summary>The owner of the fragment view's lifecycle.</summary>
        private sealed class ViewLifecycle : Java.Lang.Object, ILifecycleOwner
        {
            private LifecycleRegistry _registry;

            public LifecycleRegistry Registry => _registry ??= new LifecycleRegistry(this);

            public AndroidX.Lifecycle.Lifecycle Lifecycle => Registry;
        }
    }
}

namespace Android.Views
{
    [Register("android/view/MenuInflater")]
    public class MenuInflater : Java.Lang.Object
    {
        /// <summary>
        /// Adds no items; Android's MenuInflater fills the menu from the menu resource.
        /// </summary>
        public void Inflate(int menuRes, IMenu menu)
        {
        }
    }
}
