// Stand-in for the Android host (AndroidX Fragment): FragmentManager. It holds the fragments of an activity
// (or of a parent fragment), runs the transactions committed to it (on the main loop; CommitNow at once),
// keeps the back stack (PopBackStack reverses a transaction: added ones go, removed ones come back) and
// moves each fragment to the state its host allows: up through OnAttach, OnCreate, OnCreateView (into its
// container view), OnViewCreated, OnStart, OnResume, down through OnPause, OnStop, OnDestroyView,
// OnDestroy, OnDetach. A fragment removed without a back stack entry is destroyed; one kept on the back
// stack keeps its instance, without its view.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Activity;

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/FragmentManager")]
    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;

        private readonly FragmentActivity _activity;
        private readonly Fragment _parent;
        private readonly List<Fragment> _added = new List<Fragment>();
        private readonly List<Fragment> _active = new List<Fragment>();
        private readonly List<BackStackRecord> _backStack = new List<BackStackRecord>();
        private readonly List<Action> _pending = new List<Action>();
        private readonly List<IOnBackStackChangedListener> _backStackListeners = new List<IOnBackStackChangedListener>();
        private readonly List<(FragmentLifecycleCallbacks callbacks, bool recursive)> _lifecycleCallbacks = new List<(FragmentLifecycleCallbacks, bool)>();
        private FragmentFactory _factory;
        private bool _executing;
        private bool _scheduled;
        private int _nextIndex;

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            _activity = activity;
            _parent = parent;
            BackCallback = new BackStackCallback(this);
        }

        internal FragmentState HostState { get; private set; } = FragmentState.Initializing;

        internal FragmentActivity HostActivity => _activity ?? _parent?.Activity;

        internal Fragment ParentFragment => _parent;

        internal OnBackPressedCallback BackCallback { get; }

        public FragmentFactory FragmentFactory
        {
            get => _factory ?? _parent?.Manager?.FragmentFactory ?? (_factory = new FragmentFactory());
            set => _factory = value;
        }

        public IList<Fragment> Fragments => _added.ToList();

        public int BackStackEntryCount => _backStack.Count;

        /// <summary>
        /// Always false: this stub saves no state, so a commit after the host stops does not throw
        /// as it does in AndroidX.
        /// </summary>
        public bool IsStateSaved => false;

        public bool IsDestroyed => HostState == FragmentState.Initializing && _destroyed;

        private bool _destroyed;

        public Fragment PrimaryNavigationFragment { get; internal set; }

        public event EventHandler BackStackChanged;

        public FragmentTransaction BeginTransaction() => new BackStackRecord(this);

        public Fragment FindFragmentByTag(string tag)
        {
            if (tag == null)
                return null;
            return _added.LastOrDefault(f => f.Tag == tag) ?? _active.LastOrDefault(f => f.Tag == tag);
        }

        public Fragment FindFragmentById(int id) => _added.LastOrDefault(f => f.ContainerId == id) ?? _active.LastOrDefault(f => f.ContainerId == id);

        public void RegisterFragmentLifecycleCallbacks(FragmentLifecycleCallbacks cb, bool recursive) => _lifecycleCallbacks.Add((cb, recursive));

        public void PopBackStack() => Enqueue(() => PopOne());

        public void PopBackStack(string name, int flags) => Enqueue(() => PopTo(r => r.Name == name, name == null, flags));

        public void PopBackStack(int id, int flags) => Enqueue(() => PopTo(r => r.Id == id, false, flags));

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            return PopOne();
        }

        public bool PopBackStackImmediate(string name, int flags)
        {
            ExecutePendingTransactions();
            return PopTo(r => r.Name == name, name == null, flags);
        }

        public bool PopBackStackImmediate(int id, int flags)
        {
            ExecutePendingTransactions();
            return PopTo(r => r.Id == id, false, flags);
        }

        public bool ExecutePendingTransactions()
        {
            // A nested call returns false here; AndroidX throws IllegalStateException when
            // transactions are already executing.
            if (_executing)
                return false;
            var any = false;
            _executing = true;
            try
            {
                while (_pending.Count > 0)
                {
                    var next = _pending[0];
                    _pending.RemoveAt(0);
                    next();
                    any = true;
                }
            }
            finally
            {
                _executing = false;
            }
            return any;
        }

        internal int Enqueue(BackStackRecord record, bool now)
        {
            if (record.AddToBackStackRequested)
                record.Id = _nextIndex++;
            if (now)
                Run(record);
            else
                Enqueue(() => Run(record));
            return record.AddToBackStackRequested ? record.Id : -1;
        }

        private void Enqueue(Action action)
        {
            _pending.Add(action);
            if (_scheduled)
                return;
            _scheduled = true;
            Looper.MainLooper.Post(() =>
            {
                _scheduled = false;
                ExecutePendingTransactions();
            });
        }

        private void Run(BackStackRecord record)
        {
            record.Execute();
            if (record.AddToBackStackRequested)
                _backStack.Add(record);
            MoveAllToExpectedState();
            if (record.AddToBackStackRequested)
                BackStackChangedNow();
        }

        private bool PopOne()
        {
            if (_backStack.Count == 0)
                return false;
            var record = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            record.Reverse();
            MoveAllToExpectedState();
            BackStackChangedNow();
            return true;
        }

        private bool PopTo(Func<BackStackRecord, bool> match, bool all, int flags)
        {
            var inclusive = (flags & PopBackStackInclusive) != 0;
            int index;
            if (all)
            {
                index = inclusive ? 0 : _backStack.Count - 1;
            }
            else
            {
                index = _backStack.FindLastIndex(r => match(r));
                if (index < 0)
                    return false;
                if (!inclusive)
                    index++;
            }
            if (index < 0 || index >= _backStack.Count)
                return false;
            while (_backStack.Count > index)
            {
                var record = _backStack[_backStack.Count - 1];
                _backStack.RemoveAt(_backStack.Count - 1);
                record.Reverse();
            }
            MoveAllToExpectedState();
            BackStackChangedNow();
            return true;
        }

        private void BackStackChangedNow()
        {
            BackCallback.Enabled = _backStack.Count > 0;
            foreach (var listener in _backStackListeners.ToArray())
                listener.OnBackStackChanged();
            BackStackChanged?.Invoke(this, EventArgs.Empty);
        }

        // Operations a transaction runs.
        internal void AddFragment(Fragment fragment)
        {
            if (_added.Contains(fragment))
                throw new Java.Lang.IllegalStateException("Fragment already added: " + fragment);
            if (fragment.Manager != null && fragment.Manager != this)
                throw new Java.Lang.IllegalStateException($"Cannot add Fragment attached to a different FragmentManager. Fragment {fragment} is already attached to a FragmentManager.");
            fragment.Manager = this;
            fragment.Added = true;
            fragment.Removing = false;
            _added.Add(fragment);
            if (!_active.Contains(fragment))
                _active.Add(fragment);
        }

        internal void RemoveFragment(Fragment fragment)
        {
            fragment.Added = false;
            fragment.Removing = true;
            _added.Remove(fragment);
            if (PrimaryNavigationFragment == fragment)
                PrimaryNavigationFragment = null;
        }

        internal void HideFragment(Fragment fragment)
        {
            if (fragment.Hidden)
                return;
            fragment.Hidden = true;
            fragment.PerformHiddenChanged(true);
        }

        internal void ShowFragment(Fragment fragment)
        {
            if (!fragment.Hidden)
                return;
            fragment.Hidden = false;
            fragment.PerformHiddenChanged(false);
            if (fragment.State == FragmentState.Resumed)
                Android.App.AndroidHost.RaiseNavigated(fragment);
        }

        internal void DetachFragment(Fragment fragment)
        {
            fragment.Detached = true;
            _added.Remove(fragment);
            fragment.Added = false;
        }

        internal void AttachFragment(Fragment fragment)
        {
            fragment.Detached = false;
            if (!_added.Contains(fragment))
                _added.Add(fragment);
            fragment.Added = true;
        }

        internal IReadOnlyList<Fragment> AddedIn(int containerId) => _added.Where(f => f.ContainerId == containerId).ToList();

        /// <summary>The host (activity or parent fragment) moved: its fragments follow.</summary>
        internal void MoveHostTo(FragmentState state)
        {
            HostState = state;
            if (state == FragmentState.Initializing)
                _destroyed = true;
            if (state >= FragmentState.Created)
                ExecutePendingTransactions();
            MoveAllToExpectedState();
        }

        private void MoveAllToExpectedState()
        {
            foreach (var fragment in _active.ToArray())
                MoveToState(fragment, ExpectedState(fragment));
        }

        private FragmentState ExpectedState(Fragment fragment)
        {
            if (fragment.Added && !fragment.Detached)
                return HostState;
            if (fragment.Detached || _backStack.Any(r => r.Holds(fragment)))
                return HostState < FragmentState.Created ? HostState : FragmentState.Created;
            return FragmentState.Initializing;
        }

        private void MoveToState(Fragment f, FragmentState target)
        {
            while (f.State < target)
            {
                switch (f.State)
                {
                    case FragmentState.Initializing:
                        f.Manager = this;
                        f.State = FragmentState.Attached;
                        f.PerformAttach(HostActivity);
                        Dispatch(f, (c, fm, fr) => c.OnFragmentAttached(fm, fr, HostActivity));
                        HostActivity?.OnAttachFragment(f);
                        break;
                    case FragmentState.Attached:
                        f.State = FragmentState.Created;
                        f.PerformCreate();
                        Dispatch(f, (c, fm, fr) => c.OnFragmentCreated(fm, fr, null));
                        break;
                    case FragmentState.Created:
                        f.State = FragmentState.ViewCreated;
                        f.PerformCreateView(f.ContainerId != 0 ? FindContainer(f) : null);
                        if (f.View != null)
                            Dispatch(f, (c, fm, fr) => c.OnFragmentViewCreated(fm, fr, fr.View, null));
                        f.PerformActivityCreated();
                        f.ChildManagerIfAny?.MoveHostTo(FragmentState.ViewCreated);
                        break;
                    case FragmentState.ViewCreated:
                        f.State = FragmentState.Started;
                        f.PerformStart();
                        Dispatch(f, (c, fm, fr) => c.OnFragmentStarted(fm, fr));
                        f.ChildManagerIfAny?.MoveHostTo(FragmentState.Started);
                        break;
                    case FragmentState.Started:
                        f.State = FragmentState.Resumed;
                        f.PerformResume();
                        Dispatch(f, (c, fm, fr) => c.OnFragmentResumed(fm, fr));
                        if (!f.Hidden)
                            Android.App.AndroidHost.RaiseNavigated(f);
                        f.ChildManagerIfAny?.MoveHostTo(FragmentState.Resumed);
                        break;
                }
                if (f.Manager != this)
                    return;
            }
            while (f.State > target)
            {
                switch (f.State)
                {
                    case FragmentState.Resumed:
                        f.ChildManagerIfAny?.MoveHostTo(FragmentState.Started);
                        f.State = FragmentState.Started;
                        f.PerformPause();
                        Dispatch(f, (c, fm, fr) => c.OnFragmentPaused(fm, fr));
                        break;
                    case FragmentState.Started:
                        f.ChildManagerIfAny?.MoveHostTo(FragmentState.ViewCreated);
                        f.State = FragmentState.ViewCreated;
                        f.PerformStop();
                        Dispatch(f, (c, fm, fr) => c.OnFragmentStopped(fm, fr));
                        break;
                    case FragmentState.ViewCreated:
                        f.ChildManagerIfAny?.MoveHostTo(FragmentState.Created);
                        f.State = FragmentState.Created;
                        f.PerformDestroyView();
                        Dispatch(f, (c, fm, fr) => c.OnFragmentViewDestroyed(fm, fr));
                        break;
                    case FragmentState.Created:
                        f.ChildManagerIfAny?.MoveHostTo(FragmentState.Initializing);
                        f.State = FragmentState.Attached;
                        f.PerformDestroy();
                        Dispatch(f, (c, fm, fr) => c.OnFragmentDestroyed(fm, fr));
                        break;
                    case FragmentState.Attached:
                        f.State = FragmentState.Initializing;
                        f.PerformDetach();
                        Dispatch(f, (c, fm, fr) => c.OnFragmentDetached(fm, fr));
                        _active.Remove(f);
                        // A removed fragment starts over, as Android's Fragment.initState does: it
                        // may be added again, shown.
                        if (!f.Added)
                        {
                            f.Manager = null;
                            f.Hidden = false;
                        }
                        break;
                }
            }
        }

        private ViewGroup FindContainer(Fragment f)
        {
            var view = _parent != null ? _parent.View?.FindViewById(f.ContainerId) : _activity?.FindViewById(f.ContainerId);
            return view as ViewGroup ?? throw new Java.Lang.IllegalArgumentException(
                $"No view found for id 0x{f.ContainerId:x} ({ResourceName(f.ContainerId)}) for fragment {f}");
        }

        private static string ResourceName(int id) =>
            Android.Content.Res.ResourceTable.TryGetName(id, out var type, out var name) ? type + "/" + name : "unknown";

        private void Dispatch(Fragment fragment, Action<FragmentLifecycleCallbacks, FragmentManager, Fragment> call)
        {
            // This manager's own callbacks run before its ancestors' recursive ones; AndroidX
            // dispatches to the ancestors first.
            foreach (var (callbacks, _) in _lifecycleCallbacks.ToArray())
                call(callbacks, this, fragment);
            for (var parent = _parent; parent?.Manager != null; parent = parent.Manager._parent)
            {
                foreach (var (callbacks, recursive) in parent.Manager._lifecycleCallbacks.ToArray())
                {
                    if (recursive)
                        call(callbacks, this, fragment);
                }
            }
        }

        private sealed class BackStackCallback : OnBackPressedCallback
        {
            private readonly FragmentManager _manager;

            public BackStackCallback(FragmentManager manager) : base(false) => _manager = manager;

            /// <summary>Back pops the innermost back stack: the visible child fragments' first.</summary>
            public override void HandleOnBackPressed()
            {
                if (!PopChild(_manager))
                    _manager.PopBackStackImmediate();
            }

            /// <summary>
            /// Tries each shown, resumed added fragment's child manager, last added first; AndroidX
            /// looks only into the primary navigation fragment's child manager.
            /// </summary>
            private static bool PopChild(FragmentManager manager)
            {
                foreach (var fragment in manager._added.AsEnumerable().Reverse())
                {
                    var child = fragment.ChildManagerIfAny;
                    if (child == null || fragment.Hidden || !fragment.IsResumed)
                        continue;
                    if (PopChild(child))
                        return true;
                    if (child.BackStackEntryCount > 0)
                        return child.PopBackStackImmediate();
                }
                return false;
            }
        }

        [Register("androidx/fragment/app/FragmentManager$BackStackEntry")]
        public interface IBackStackEntry : IJavaObject
        {
            int Id { get; }

            string Name { get; }
        }

        [Register("androidx/fragment/app/FragmentManager$OnBackStackChangedListener")]
        public interface IOnBackStackChangedListener : IJavaObject
        {
            void OnBackStackChanged();
        }

        /// <summary>
        /// Holds only these ten callbacks; AndroidX also has pre-attach, pre-create,
        /// activity-created and save-instance-state ones.
        /// </summary>
        [Register("androidx/fragment/app/FragmentManager$FragmentLifecycleCallbacks")]
        public abstract class FragmentLifecycleCallbacks : Java.Lang.Object
        {
            public virtual void OnFragmentAttached(FragmentManager fm, Fragment f, Android.Content.Context context)
            {
            }

            public virtual void OnFragmentCreated(FragmentManager fm, Fragment f, Bundle savedInstanceState)
            {
            }

            public virtual void OnFragmentViewCreated(FragmentManager fm, Fragment f, View v, Bundle savedInstanceState)
            {
            }

            public virtual void OnFragmentStarted(FragmentManager fm, Fragment f)
            {
            }

            public virtual void OnFragmentResumed(FragmentManager fm, Fragment f)
            {
            }

            public virtual void OnFragmentPaused(FragmentManager fm, Fragment f)
            {
            }

            public virtual void OnFragmentStopped(FragmentManager fm, Fragment f)
            {
            }

            public virtual void OnFragmentViewDestroyed(FragmentManager fm, Fragment f)
            {
            }

            public virtual void OnFragmentDestroyed(FragmentManager fm, Fragment f)
            {
            }

            public virtual void OnFragmentDetached(FragmentManager fm, Fragment f)
            {
            }
        }
    }

    [Register("androidx/fragment/app/FragmentFactory")]
    public class FragmentFactory : Java.Lang.Object
    {
        /// <summary>Creates the fragment class by its name (Java.Lang.Class.FromType(type).Name) with its public no-argument constructor.</summary>
        public virtual Fragment Instantiate(Java.Lang.ClassLoader classLoader, string className)
        {
            // The classLoader argument is ignored, and a failure of Class.ForName is not wrapped;
            // AndroidX loads through the class loader and wraps a missing class in
            // InstantiationException too.
            var type = Java.Lang.Class.ForName(className).Type;
            try
            {
                return (Fragment)Activator.CreateInstance(type);
            }
            catch (MissingMethodException e)
            {
                throw new Fragment.InstantiationException($"Unable to instantiate fragment {className}: could not find Fragment constructor", e);
            }
        }
    }
}
