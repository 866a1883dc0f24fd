using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace ObservableLinq;

/// <summary>
/// The groups of a source collection by key, in the order the keys first appear, kept in step with
/// it; a group that stays keeps its instance.
/// </summary>
internal class ObservableGroupCollection<TKey, TElement> : ObservableCollection<IObservableGrouping<TKey, TElement>>
{
    private readonly IEnumerable<TElement> _source;
    private readonly Func<TElement, TKey> _keySelector;

    public ObservableGroupCollection(IEnumerable<TElement> source, Func<TElement, TKey> keySelector)
    {
        _source = source;
        _keySelector = keySelector;
        Update();
        ((INotifyCollectionChanged)source).CollectionChanged += (_, _) => Update();
    }

    private void Update()
    {
        var groups = _source.GroupBy(_keySelector)
            .Select(g =>
            {
                var group = this.OfType<ObservableGrouping>().FirstOrDefault(x => Equals(x.Key, g.Key)) ?? new ObservableGrouping(g.Key);
                group.SwitchTo(g);
                return (IObservableGrouping<TKey, TElement>)group;
            })
            .ToList();

        this.SwitchTo(groups);
    }

    private sealed class ObservableGrouping : ObservableCollection<TElement>, IObservableGrouping<TKey, TElement>
    {
        public ObservableGrouping(TKey key)
        {
            Key = key;
        }

        public TKey Key { get; }
    }
}
