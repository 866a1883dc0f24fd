using System;
using AndroidX.Activity;
using AndroidX.Lifecycle;

namespace Lanmerio.Android.Base;

public static class OnBackPressedDispatcherExtensions
{
    /// <summary>
    /// Runs the action on back press while the owner is started; the returned callback can be
    /// disabled or removed.
    /// </summary>
    public static OnBackPressedCallback AddCallback(this OnBackPressedDispatcher dispatcher, ILifecycleOwner owner, Action onBackPressed)
    {
        var callback = new DelegateOnBackPressedCallback(onBackPressed);
        dispatcher.AddCallback(owner, callback);
        return callback;
    }
}
