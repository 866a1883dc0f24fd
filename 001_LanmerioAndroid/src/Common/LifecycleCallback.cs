/*
 * Runs a callback once, when a lifecycle owner reaches a chosen event, then unregisters and
 * disposes itself; reaching OnDestroy first unregisters without running the callback.
 */
using System;
using Android.App;
using Lanmerio.Android.Common;
using AndroidX.Lifecycle;

namespace Lanmerio.Android.Common;

public class LifecycleCallback : Java.Lang.Object, ILifecycleEventObserver
{
    private Action? _callback;
    private Lifecycle.Event? _targetEvent;

    public LifecycleCallback(Action callback, Lifecycle.Event targetEvent)
    {
        _callback = callback;
        _targetEvent = targetEvent;
    }

    public void OnStateChanged(ILifecycleOwner owner, Lifecycle.Event @event)
    {
        // When the target event is OnDestroy itself, this branch wins, so the callback still runs
        // before cleanup.
        if (@event == _targetEvent)
        {
            _callback.Invoke();
            Cleanup(owner);
        }
        else if (@event == Lifecycle.Event.OnDestroy)
        {
            Cleanup(owner);
        }
    }

    /// <summary>
    /// After cleanup, the observer holds no callback or target and is disposed, so it cannot fire
    /// again.
    /// </summary>
    private void Cleanup(ILifecycleOwner owner)
    {
        owner.Lifecycle.RemoveObserver(this);
        _callback = null;
        _targetEvent = null;
        Dispose();
    }
}
