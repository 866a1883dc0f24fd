/*
 * Shows several observable lists as one list laid end to end, kept in step by replaying each
 * source's change events at that source's offset. The constructor copies every source's items and
 * subscribes to both change events. Offsets are computed on demand from the current counts of
 * earlier sources. _lastCounts keeps each source's size as of the last handled event, because a
 * Reset arrives after the source has already changed.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;

namespace ObservableLinq;

[UsedImplicitly]
internal class ObservableConcatCollection<T> : ObservableCollection<T>
{
    /// <summary>
    /// Keyed by source instance. On Reset this is the only record of how many old entries of that
    /// source sit in Items.
    /// </summary>
    readonly Dictionary<IList<T>, int> _lastCounts;
    readonly IList<T>[] _sources;

    /// <summary>
    /// The backing store of a default-constructed ObservableCollection is a List&lt;T&gt;, which
    /// gives the bulk Add/Insert/RemoveRange used below. Those calls raise no events, so each
    /// handler raises exactly one notification itself.
    /// </summary>
    protected new List<T> Items => (List<T>)base.Items;

    public ObservableConcatCollection(IEnumerable<IList<T>> sources)
    {
        _sources = sources.ToArray();
        _lastCounts = new Dictionary<IList<T>, int>();
        foreach (var source in _sources)
        {
            _lastCounts[source] = source.Count;
            Items.AddRange(source);
            ((INotifyCollectionChanged)source).CollectionChanged += OnSourceCollectionChanged;
            ((INotifyPropertyChanged)source).PropertyChanged += OnSourcePropertyChanged;
        }
    }

    #region Methods

    private int GetCollectionOffset(IList<T> collection)
    {
        // Sources are compared by reference. Example: source counts 2, 3, 4 give the third source
        // an offset of 5 (2+3).
        return _sources.TakeWhile(c => c != collection).Sum(c => c.Count);
    }

    void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        var source = (IList<T>)sender;
        var indexOffset = GetCollectionOffset(source);

        switch (e.Action)
        {
            // Добавление
            case NotifyCollectionChangedAction.Add:
                // Example: an item added at index 1 of a source with offset 2 lands at index 3
                // here.
                Items.InsertRange(e.NewStartingIndex + indexOffset, e.NewItems.Cast<T>());
                OnCollectionChanged(new(NotifyCollectionChangedAction.Add, e.NewItems,
                    e.NewStartingIndex + indexOffset));
                break;

            // Удаление
            case NotifyCollectionChangedAction.Remove:
                // A null OldItems removes nothing but still raises the Remove event.
                Items.RemoveRange(e.OldStartingIndex + indexOffset, e.OldItems?.Count ?? 0);
                OnCollectionChanged(new(NotifyCollectionChangedAction.Remove, e.OldItems,
                    e.OldStartingIndex + indexOffset));
                break;

            // Перезапись
            case NotifyCollectionChangedAction.Replace:
                // Old items are swapped for new ones at the same position, and one Replace carries
                // both lists.
                Items.RemoveRange(e.OldStartingIndex + indexOffset, e.OldItems?.Count ?? 0);
                Items.InsertRange(e.OldStartingIndex + indexOffset, e.NewItems.Cast<T>());
                OnCollectionChanged(new(NotifyCollectionChangedAction.Replace, e.NewItems, e.OldItems,
                    e.OldStartingIndex + indexOffset));
                break;

            // Перемещение
            case NotifyCollectionChangedAction.Move:
                Items.RemoveRange(e.OldStartingIndex + indexOffset, e.OldItems?.Count ?? 0);
                // The moved items are taken from OldItems and reinserted at the shifted new index.
                Items.InsertRange(e.NewStartingIndex + indexOffset, e.OldItems.Cast<T>());
                OnCollectionChanged(new(NotifyCollectionChangedAction.Move, e.OldItems, e.NewStartingIndex + indexOffset,
                    e.OldStartingIndex + indexOffset));
                break;

            // Происходит если обновляется коллекция с постраничной загрузкой
            case NotifyCollectionChangedAction.Reset:
                // Example: lastCount 3, newCount 5, offset 2 removes 3 entries at index 2 and
                // inserts the source's current 5 there.
                var lastCount = _lastCounts[source];
                var newCount = source.Count;
                var hasLastCount = lastCount > 0;
                var hasNewCount = newCount > 0;

                // The old block is captured before removal so that Replace and Remove can report
                // the items that left.
                List<T> lastRange = null;
                if (hasLastCount)
                {
                    lastRange = Items.GetRange(indexOffset, _lastCounts[source]);
                    Items.RemoveRange(indexOffset, _lastCounts[source]);
                }

                if (hasNewCount)
                    Items.InsertRange(indexOffset, source);

                // A plain Reset is raised when the combined list holds exactly as many items as
                // this source, which happens when every other source is empty. Otherwise the event
                // matches the count change, and no event is raised if the source was empty both
                // before and after.
                if (Items.Count == source.Count)
                    OnCollectionChanged(new(NotifyCollectionChangedAction.Reset));
                else if (hasLastCount && hasNewCount)
                    OnCollectionChanged(new(NotifyCollectionChangedAction.Replace, source.ToList(), lastRange, indexOffset));
                // Если в последний раз размер был не нулевым, а сейчас изменился
                else if (hasLastCount)
                    OnCollectionChanged(new(NotifyCollectionChangedAction.Remove, lastRange, indexOffset));
                // Если в последний раз размер был нулевым и произошло увеличение
                else if (hasNewCount)
                    OnCollectionChanged(new(NotifyCollectionChangedAction.Add, source.ToList(), indexOffset));

                break;
        }

        // The table is updated after each change is mirrored, so a later Reset knows how many old
        // entries to remove.
        _lastCounts[source] = source.Count;
    }

    void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Source property notifications such as Count are re-raised as this collection's own,
        // because the bulk edits on Items raise none.
        OnPropertyChanged(e);
    }

    #endregion
}
