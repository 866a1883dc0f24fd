using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using ObservableLinq;

namespace Lanmerio.Common.Base
{
    /// <summary>
    /// An <see cref="ObservableCollection{T}"/> that adds, inserts, removes and replaces ranges. With
    /// ShouldDeferEvents (the default) a range change raises one notification; without it, one per item.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public bool ShouldDeferEvents { get; set; } = true;

        public void AddRange(IEnumerable<T> collection)
        {
            InsertRange(Count, collection);
        }

        public void InsertRange(int index, IEnumerable<T> collection)
        {
            var items = collection.ToList();
            if (!ShouldDeferEvents)
            {
                for (var i = 0; i < items.Count; i++)
                {
                    Insert(index + i, items[i]);
                }

                return;
            }

            CheckReentrancy();
            if (items.Count == 0)
            {
                return;
            }

            for (var i = 0; i < items.Count; i++)
            {
                Items.Insert(index + i, items[i]);
            }

            RaiseCountAndIndexerChanged();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items, index));
        }

        public void RemoveRange(int index, int count)
        {
            if (!ShouldDeferEvents)
            {
                for (var i = 0; i < count; i++)
                {
                    RemoveAt(index);
                }

                return;
            }

            CheckReentrancy();
            if (count <= 0)
            {
                return;
            }

            var removed = Items.Skip(index).Take(count).ToList();
            for (var i = 0; i < removed.Count; i++)
            {
                Items.RemoveAt(index);
            }

            RaiseCountAndIndexerChanged();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed, index));
        }

        /// <summary>
        /// Clears the collection and fills it with the given items.
        /// </summary>
        public void ReplaceRange(IEnumerable<T> collection)
        {
            var items = collection.ToList();
            if (!ShouldDeferEvents)
            {
                Clear();
                AddRange(items);
                return;
            }

            CheckReentrancy();
            Items.Clear();
            foreach (var item in items)
            {
                Items.Add(item);
            }

            RaiseCountAndIndexerChanged();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Brings the collection to the given items in place, position by position, so views get
        /// per-item changes and keep the items that stay.
        /// </summary>
        public void SetState(IEnumerable<T> items)
        {
            this.SwitchTo(items.ToList());
        }

        /// <summary>
        /// Tells the views that the item at the index changed, so they draw it again.
        /// </summary>
        public void ForceNotifyItemChanged(int index)
        {
            var item = this[index];
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, item, index));
        }

        public void ForceNotifyItemChanged(T item)
        {
            ForceNotifyItemChanged(IndexOf(item));
        }

        private void RaiseCountAndIndexerChanged()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        }
    }
}
