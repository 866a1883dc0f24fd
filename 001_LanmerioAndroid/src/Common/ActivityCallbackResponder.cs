/*
 * Forwards Android lifecycle events to the application state manager: OnStart calls OnResumed,
 * OnStop calls OnPaused, and every other event is ignored.
 */
using Lanmerio.Common.Common;

namespace Lanmerio.Android.Common
{
    using System;
    using AndroidX.Lifecycle;
    using Base;
    using static AndroidX.Lifecycle.Lifecycle.Event;

    public class ActivityCallbackResponder : Java.Lang.Object, ILifecycleEventObserver
    {
        private readonly IApplicationStateManager _applicationStateManager;

        public ActivityCallbackResponder(IApplicationStateManager applicationStateManager)
        {
            _applicationStateManager = applicationStateManager;
        }

        public void OnStateChanged(ILifecycleOwner lifecycleOwner, Lifecycle.Event lifecycleEvent)
        {
            // Start and stop, not resume and pause, drive the calls, so the app counts as resumed
            // whenever it is visible.
            if (lifecycleEvent == OnStart)
                _applicationStateManager.OnResumed();
            else if (lifecycleEvent == OnStop) _applicationStateManager.OnPaused();
        }
    }
}
