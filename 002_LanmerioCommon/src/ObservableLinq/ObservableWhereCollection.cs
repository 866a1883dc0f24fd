using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace ObservableLinq;

/// <summary>
/// The items of a source collection that match a predicate, kept in step with it.
/// </summary>
internal class ObservableWhereCollection<T> : ObservableCollection<T>
{
    private readonly IEnumerable<T> _source;
    private readonly Func<T, bool> _predicate;

    public ObservableWhereCollection(IEnumerable<T> source, Func<T, bool> predicate)
        : base(source.Where(predicate))
    {
        _source = source;
        _predicate = predicate;
        ((INotifyCollectionChanged)source).CollectionChanged += (_, _) => this.SwitchTo(_source.Where(_predicate));
    }
}
