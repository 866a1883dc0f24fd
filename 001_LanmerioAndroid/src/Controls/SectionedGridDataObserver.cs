/*
 * Turns each RecyclerView adapter callback into a .NET event, passing the start position and count
 * through unchanged in an ItemRangeEventArgs. With no subscribers, a callback does nothing.
 */
using System;
using AndroidX.RecyclerView.Widget;

namespace Lanmerio.Android.Controls
{
    /// <summary>
    /// Raises the base adapter's data changes as events.
    /// </summary>
    public class SectionedGridDataObserver : RecyclerView.AdapterDataObserver
    {
        public event EventHandler Changed;
        public event EventHandler<ItemRangeEventArgs> ItemRangeChanged;
        public event EventHandler<ItemRangeEventArgs> ItemRangeInserted;
        public event EventHandler<ItemRangeEventArgs> ItemRangeRemoved;

        public override void OnChanged()
        {
            // A whole-data change carries no range, so plain empty EventArgs are sent.
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public override void OnItemRangeChanged(int positionStart, int itemCount)
        {
            // A new args object is made for each call. A change of 3 items from position 5 arrives
            // as PositionStart 5 and ItemCount 3.
            ItemRangeChanged?.Invoke(this, new ItemRangeEventArgs(positionStart, itemCount));
        }

        public override void OnItemRangeInserted(int positionStart, int itemCount)
        {
            ItemRangeInserted?.Invoke(this, new ItemRangeEventArgs(positionStart, itemCount));
        }

        public override void OnItemRangeRemoved(int positionStart, int itemCount)
        {
            ItemRangeRemoved?.Invoke(this, new ItemRangeEventArgs(positionStart, itemCount));
        }

        public class ItemRangeEventArgs : EventArgs
        {
            public ItemRangeEventArgs(int positionStart, int itemCount)
            {
                PositionStart = positionStart;
                ItemCount = itemCount;
            }

            public int PositionStart { get; }

            public int ItemCount { get; }
        }
    }
}
