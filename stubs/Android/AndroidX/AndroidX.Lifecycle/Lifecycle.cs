// Stand-in for the Android host (AndroidX Lifecycle): Lifecycle, its Event and State (Java enums, bound as
// classes with one instance per value), LifecycleRegistry (moves its state with the events its owner
// hands it and tells its observers, bringing a new observer up to the current state as AndroidX does),
// the owner and observer interfaces, ViewModel / ViewModelStore / ViewModelProvider.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace AndroidX.Lifecycle
{
    /// <summary>
    /// Lifecycle, with single-instance State and Event values compared by reference.
    /// LifecycleRegistry tracks the last state each observer was sent. ViewModelStore caches models
    /// by key, and ViewModelProvider builds a missing or wrongly typed model through its factory.
    /// </summary>
    [Register("androidx/lifecycle/Lifecycle")]
    public abstract class Lifecycle : Java.Lang.Object
    {
        public abstract State CurrentState { get; }

        public abstract void AddObserver(ILifecycleObserver observer);

        public abstract void RemoveObserver(ILifecycleObserver observer);

        [Register("androidx/lifecycle/Lifecycle$State")]
        public sealed class State : Java.Lang.Object
        {
            private readonly string _name;

            private State(int ordinal, string name)
            {
                Ordinal = ordinal;
                _name = name;
            }

            public static State Destroyed { get; } = new State(0, "DESTROYED");
            public static State Initialized { get; } = new State(1, "INITIALIZED");
            public static State Created { get; } = new State(2, "CREATED");
            public static State Started { get; } = new State(3, "STARTED");
            public static State Resumed { get; } = new State(4, "RESUMED");

            public int Ordinal { get; }

            public string Name() => _name;

            public bool IsAtLeast(State state) => Ordinal >= state.Ordinal;

            public override string ToString() => _name;
        }

        [Register("androidx/lifecycle/Lifecycle$Event")]
        public sealed class Event : Java.Lang.Object
        {
            private readonly string _name;

            private Event(string name, Func<State> target)
            {
                _name = name;
                _target = target;
            }

            private readonly Func<State> _target;

            public static Event OnCreate { get; } = new Event("ON_CREATE", () => State.Created);
            public static Event OnStart { get; } = new Event("ON_START", () => State.Started);
            public static Event OnResume { get; } = new Event("ON_RESUME", () => State.Resumed);
            public static Event OnPause { get; } = new Event("ON_PAUSE", () => State.Started);
            public static Event OnStop { get; } = new Event("ON_STOP", () => State.Created);
            public static Event OnDestroy { get; } = new Event("ON_DESTROY", () => State.Destroyed);

            public State TargetState => _target();

            public string Name() => _name;

            public static Event UpFrom(State state)
            {
                if (state == State.Initialized) return OnCreate;
                if (state == State.Created) return OnStart;
                if (state == State.Started) return OnResume;
                return null;
            }

            public override string ToString() => _name;
        }
    }

    [Register("androidx/lifecycle/LifecycleObserver")]
    public interface ILifecycleObserver : IJavaObject
    {
    }

    [Register("androidx/lifecycle/LifecycleEventObserver")]
    public interface ILifecycleEventObserver : ILifecycleObserver
    {
        void OnStateChanged(ILifecycleOwner source, Lifecycle.Event e);
    }

    [Register("androidx/lifecycle/DefaultLifecycleObserver")]
    public interface IDefaultLifecycleObserver : ILifecycleObserver
    {
        void OnCreate(ILifecycleOwner owner);

        void OnStart(ILifecycleOwner owner);

        void OnResume(ILifecycleOwner owner);

        void OnPause(ILifecycleOwner owner);

        void OnStop(ILifecycleOwner owner);

        void OnDestroy(ILifecycleOwner owner);
    }

    [Register("androidx/lifecycle/LifecycleOwner")]
    public interface ILifecycleOwner : IJavaObject
    {
        Lifecycle Lifecycle { get; }
    }

    [Register("androidx/lifecycle/LifecycleRegistry")]
    public class LifecycleRegistry : Lifecycle
    {
        private readonly ILifecycleOwner _owner;
        private readonly List<(ILifecycleObserver observer, State state)> _observers = new List<(ILifecycleObserver, State)>();
        private State _state = State.Initialized;

        public LifecycleRegistry(ILifecycleOwner provider) => _owner = provider;

        public override State CurrentState => _state;

        public override void AddObserver(ILifecycleObserver observer)
        {
            if (_observers.Exists(o => o.observer == observer))
                return;
            var start = _state == State.Destroyed ? State.Destroyed : State.Initialized;
            _observers.Add((observer, start));
            // A new observer gets the events that bring it up to the owner's state.
            var observed = start;
            while (observed.Ordinal < _state.Ordinal && _observers.Exists(o => o.observer == observer))
            {
                var e = Event.UpFrom(observed);
                Dispatch(observer, e);
                observed = e.TargetState;
                SetObserved(observer, observed);
            }
        }

        public override void RemoveObserver(ILifecycleObserver observer) => _observers.RemoveAll(o => o.observer == observer);

        /// <summary>
        /// AndroidX steps each observer through every intermediate event until it reaches the new
        /// state, and requires the main thread. This stub sends only the given event to every
        /// observer, whatever state it last saw.
        /// </summary>
        public void HandleLifecycleEvent(Event e)
        {
            _state = e.TargetState;
            foreach (var (observer, _) in _observers.ToArray())
            {
                if (!_observers.Exists(o => o.observer == observer))
                    continue;
                Dispatch(observer, e);
                SetObserved(observer, e.TargetState);
            }
            if (_state == State.Destroyed)
                _observers.Clear();
        }

        private void SetObserved(ILifecycleObserver observer, State state)
        {
            var index = _observers.FindIndex(o => o.observer == observer);
            if (index >= 0)
                _observers[index] = (observer, state);
        }

        private void Dispatch(ILifecycleObserver observer, Event e)
        {
            // An observer that implements both interfaces gets only OnStateChanged here. AndroidX
            // calls its DefaultLifecycleObserver method and then OnStateChanged.
            switch (observer)
            {
                case ILifecycleEventObserver eventObserver:
                    eventObserver.OnStateChanged(_owner, e);
                    break;
                case IDefaultLifecycleObserver defaultObserver:
                    if (e == Event.OnCreate) defaultObserver.OnCreate(_owner);
                    else if (e == Event.OnStart) defaultObserver.OnStart(_owner);
                    else if (e == Event.OnResume) defaultObserver.OnResume(_owner);
                    else if (e == Event.OnPause) defaultObserver.OnPause(_owner);
                    else if (e == Event.OnStop) defaultObserver.OnStop(_owner);
                    else if (e == Event.OnDestroy) defaultObserver.OnDestroy(_owner);
                    break;
            }
        }
    }

    [Register("androidx/lifecycle/ViewModel")]
    public abstract class ViewModel : Java.Lang.Object
    {
        protected ViewModel()
        {
        }

        protected ViewModel(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected virtual void OnCleared()
        {
        }

        internal void Clear() => OnCleared();
    }

    [Register("androidx/lifecycle/ViewModelStore")]
    public class ViewModelStore : Java.Lang.Object
    {
        private readonly Dictionary<string, ViewModel> _models = new Dictionary<string, ViewModel>();

        internal ViewModel Get(string key) => _models.TryGetValue(key, out var model) ? model : null;

        /// <summary>
        /// AndroidX calls OnCleared on a model that a put replaces. This stub drops the old model
        /// without clearing it.
        /// </summary>
        internal void Put(string key, ViewModel model) => _models[key] = model;

        public void Clear()
        {
            foreach (var model in _models.Values)
                model.Clear();
            _models.Clear();
        }
    }

    [Register("androidx/lifecycle/ViewModelStoreOwner")]
    public interface IViewModelStoreOwner : IJavaObject
    {
        ViewModelStore ViewModelStore { get; }
    }

    [Register("androidx/lifecycle/ViewModelProvider")]
    public class ViewModelProvider : Java.Lang.Object
    {
        private readonly ViewModelStore _store;
        private readonly IFactory _factory;

        public ViewModelProvider(IViewModelStoreOwner owner) : this(owner.ViewModelStore, new NewInstanceFactory())
        {
        }

        public ViewModelProvider(IViewModelStoreOwner owner, IFactory factory) : this(owner.ViewModelStore, factory)
        {
        }

        public ViewModelProvider(ViewModelStore store, IFactory factory)
        {
            _store = store;
            _factory = factory;
        }

        /// <summary>
        /// AndroidX throws IllegalArgumentException when the class has no canonical name, as with
        /// local or anonymous classes. This stub builds the key anyway.
        /// </summary>
        public Java.Lang.Object Get(Java.Lang.Class modelClass) => Get("androidx.lifecycle.ViewModelProvider.DefaultKey:" + modelClass.CanonicalName, modelClass);

        public Java.Lang.Object Get(string key, Java.Lang.Class modelClass)
        {
            var model = _store.Get(key);
            if (model != null && modelClass.Type.IsInstanceOfType(model))
                return model;
            model = (ViewModel)_factory.Create(modelClass);
            _store.Put(key, model);
            return model;
        }

        [Register("androidx/lifecycle/ViewModelProvider$Factory")]
        public interface IFactory : IJavaObject
        {
            Java.Lang.Object Create(Java.Lang.Class modelClass);
        }

        [Register("androidx/lifecycle/ViewModelProvider$NewInstanceFactory")]
        public class NewInstanceFactory : Java.Lang.Object, IFactory
        {
            /// <summary>
            /// Activator with nonPublic set to true also reaches non-public constructors, whereas
            /// AndroidX's NewInstanceFactory needs a public no-argument constructor.
            /// </summary>
            public virtual Java.Lang.Object Create(Java.Lang.Class modelClass) => (Java.Lang.Object)Activator.CreateInstance(modelClass.Type, true);
        }
    }
}
