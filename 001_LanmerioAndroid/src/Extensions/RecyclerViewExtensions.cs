using System;
using System.Reactive.Disposables;
using AndroidX.RecyclerView.Widget;

namespace Lanmerio.Android.Extensions;

public static class RecyclerViewExtensions {
    /// <summary>
    /// Adds a scroll listener to the RecyclerView and returns a disposable object that can be used to remove the listener properly.
    /// </summary>
    /// <param name="recyclerView">The RecyclerView to which the listener will be added.</param>
    /// <param name="listener">The OnScrollListener to add.</param>
    /// <returns>A disposable that removes the listener when disposed.</returns>
    public static IDisposable AddScrollListener(this RecyclerView recyclerView, RecyclerView.OnScrollListener listener) {
        // Adding the same listener twice registers it twice, but one dispose removes only one
        // registration.
        recyclerView.AddOnScrollListener(listener);

        // Return a Disposable that removes the listener when disposed
        return Disposable.Create(recyclerView, view => {
            view.RemoveOnScrollListener(listener);
        });
    }
}
