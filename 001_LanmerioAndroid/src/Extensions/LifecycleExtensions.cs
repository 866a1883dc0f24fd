/*
 * Adds a LifecycleCallback observer to an owner's lifecycle so a callback is tied to a chosen
 * lifecycle event; LaunchWhenResumed passes OnResume.
 */
using AndroidX.Lifecycle;
using Lanmerio.Android.Common;
using System;

namespace Lanmerio.Android.Extensions {
    public static class LifecycleExtensions {
        public static void LaunchWhenResumed(this ILifecycleOwner owner,
            Action callback) => owner.LaunchWhen(callback, Lifecycle.Event.OnResume);

        public static void LaunchWhen(this ILifecycleOwner owner, Action callback, Lifecycle.Event @event) {
            owner.Lifecycle.AddObserver(new LifecycleCallback(callback, @event));
        }
    }
}
