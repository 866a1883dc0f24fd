using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;

namespace Lanmerio.Android.Extensions;

/// <summary>
/// Waiting for a lifecycle state before touching fragment managers, so transactions are not made
/// on a host that is not ready for them.
/// </summary>
public static class LifecycleAwaitExtensions
{
    /// <summary>
    /// Completes once the owner's lifecycle is at least in the given state.
    /// </summary>
    public static Task WaitForStateAsync(this ILifecycleOwner owner, Lifecycle.State state)
    {
        if (owner.Lifecycle.CurrentState.IsAtLeast(state))
        {
            return Task.CompletedTask;
        }

        var completion = new TaskCompletionSource<bool>();
        var observer = new LifecycleEventObserver();
        observer.StateChanged += (source, _) =>
        {
            if (source.Lifecycle.CurrentState.IsAtLeast(state))
            {
                source.Lifecycle.RemoveObserver(observer);
                completion.TrySetResult(true);
            }
        };
        owner.Lifecycle.AddObserver(observer);

        return completion.Task;
    }

    /// <summary>
    /// The activity's fragment manager, once the activity is created.
    /// </summary>
    public static async Task<FragmentManager> GetSupportFragmentManagerAsync(this AppCompatActivity activity)
    {
        await activity.WaitForStateAsync(Lifecycle.State.Created);
        return activity.SupportFragmentManager;
    }

    /// <summary>
    /// The fragment's parent manager, once the fragment is attached and created.
    /// </summary>
    public static async Task<FragmentManager> GetParentFragmentManagerAsync(this Fragment fragment)
    {
        await fragment.WaitForStateAsync(Lifecycle.State.Created);
        return fragment.ParentFragmentManager;
    }

    /// <summary>
    /// Pops the fragment's back stack once the fragment's host is resumed; popTo further entries
    /// below the top one are popped with it.
    /// </summary>
    public static async Task PopBackStackAsync(this Fragment fragment, int popTo = 0)
    {
        var manager = await fragment.GetParentFragmentManagerAsync();
        await fragment.RequireActivity().WaitForStateAsync(Lifecycle.State.Resumed);
        for (var i = 0; i <= popTo; i++)
            manager.PopBackStack();
    }

    /// <summary>
    /// Dismisses the dialog once its host is resumed, when a dismissal can't be lost.
    /// </summary>
    public static async Task DismissAsync(this DialogFragment dialogFragment)
    {
        await dialogFragment.RequireActivity().WaitForStateAsync(Lifecycle.State.Resumed);
        if (dialogFragment.IsAdded)
        {
            dialogFragment.Dismiss();
        }
    }
}
