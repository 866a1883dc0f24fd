/*
 * Subscription helpers that deliver observable items on the main thread. The subscription's
 * lifetime is tied either to a lifecycle owner's destruction or to a disposable collection owned
 * by the caller.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Lanmerio.Android.Base;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using AndroidX.Lifecycle;
using System.Collections.Specialized;

namespace Lanmerio.Android.Extensions {
    public static class ObservableExtensions {

        public static void SafeSubscribe<T>(this IObservable<T> observable, Action<T> action,
            ILifecycleOwner lifecycleOwner) {
            observable
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(action)
                .AutoDisposeOnDestroy(lifecycleOwner);
        }

        /// <summary>
        /// The collection's CollectionChanged events become a stream, and action runs on the main
        /// thread, so handlers may touch views.
        /// </summary>
        public static void SafeSubscribeToCollectionChanged<TItem>(this ObservableRangeCollection<TItem> observableRangeCollection, 
        Action<NotifyCollectionChangedEventArgs> action, ILifecycleOwner lifecycleOwner) {
            observableRangeCollection
                .CollectionChangedAsObservable()
                .StartWithDefault(1u)
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(action)
                .AutoDisposeOnDestroy(lifecycleOwner);
        }

        /// <summary>
        /// Nothing here follows a lifecycle: the subscription ends only when the caller disposes
        /// the collection it was added to.
        /// </summary>
        public static void SafeSubscribe<T>(this IObservable<T> observable,
            Action<T> action,
            ICollection<IDisposable> disposables) {
            observable
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(action)
                .AddTo(disposables);
        }
    }
}
