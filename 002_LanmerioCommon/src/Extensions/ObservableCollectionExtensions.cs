/*
 * Wraps an observable collection in a read-only view, and subscribes to its change events with a
 * handle that is collected for later disposal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using EBind;

namespace Lanmerio.Common.Extensions;

public static class ObservableCollectionExtensions
{
    public static ReadOnlyObservableCollection<T> AsReadOnly<T>(this ObservableCollection<T> source)
    {
        return new ReadOnlyObservableCollection<T>(source);
    }
        
    public static void SubscribeToCollectionChanged<TItem>(this ObservableCollection<TItem> collection,
                                                           Action<NotifyCollectionChangedEventArgs> action,
                                                           ICollection<IDisposable> disposables) 
    {
        // The second lambda detaches the handler from CollectionChanged, and AddTo puts the
        // wrapper into disposables. Only the event args reach action.
        collection.CollectionChanged += new DisposableDelegate<NotifyCollectionChangedEventHandler>(
            (object o, NotifyCollectionChangedEventArgs e) =>
            {
                action(e);
            },
            eh => collection.CollectionChanged -= eh).AddTo(disposables);
    }
}
