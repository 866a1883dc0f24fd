using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace ObservableLinq;

/// <summary>
/// The projection of a source collection, kept in step with it.
/// </summary>
internal class ObservableSelectCollection<TSource, TResult> : ObservableCollection<TResult>
{
    private readonly IEnumerable<TSource> _source;
    private readonly Func<TSource, TResult> _selector;

    /// <summary>
    /// The source must implement INotifyCollectionChanged, or the cast throws. Any change of any
    /// kind hands a fresh projection of the whole source to SwitchTo, so the selector runs again
    /// for every item.
    /// </summary>
    public ObservableSelectCollection(IEnumerable<TSource> source, Func<TSource, TResult> selector)
        : base(source.Select(selector))
    {
        _source = source;
        _selector = selector;
        ((INotifyCollectionChanged)source).CollectionChanged += (_, _) => this.SwitchTo(_source.Select(_selector));
    }
}
