using System.Collections.Generic;

namespace Lanmerio.Android.Base;

/// <summary>
/// Shows queued popups one at a time: an item waits until nothing is showing and the platform
/// says a popup can be shown, then goes to OnPopupRequested. An item already queued is not
/// queued again.
/// </summary>
public abstract class AbstractPopupQueue<T>
{
    private readonly List<T> _queue = new List<T>();

    /// <summary>
    /// True while a popup from this queue is on screen.
    /// </summary>
    public bool IsShowing { get; protected set; }

    protected abstract bool CanShow { get; }

    protected abstract void OnPopupRequested(T item);

    public void Enqueue(T item)
    {
        if (!Contains(item))
        {
            _queue.Add(item);
        }

        RaiseQueue();
    }

    public bool Contains(T item)
    {
        return _queue.Contains(item);
    }

    public void RemoveFromQueue(T item)
    {
        _queue.Remove(item);
    }

    /// <summary>
    /// Shows the next queued popup when nothing is showing and showing is possible now.
    /// </summary>
    public void RaiseQueue()
    {
        if (IsShowing || !CanShow || _queue.Count == 0)
        {
            return;
        }

        var item = _queue[0];
        _queue.RemoveAt(0);
        OnPopupRequested(item);
    }
}
