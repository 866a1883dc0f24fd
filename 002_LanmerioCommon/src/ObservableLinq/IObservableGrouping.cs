using System.Collections.Generic;
using System.Collections.Specialized;

namespace ObservableLinq;

/// <summary>
/// One group of an observable GroupBy: its key and its elements, which follow the source.
/// </summary>
public interface IObservableGrouping<out TKey, TElement> : IReadOnlyList<TElement>, INotifyCollectionChanged
{
    TKey Key { get; }
}
