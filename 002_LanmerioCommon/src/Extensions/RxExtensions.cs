using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Linq;

namespace Lanmerio.Common.Extensions
{
    public static class RxExtensions
    {
        /// <summary>
        /// Passes a value on only after the source was quiet for the delay, so of a burst (quick
        /// taps, typing) only the last value comes through.
        /// </summary>
        public static IObservable<T> Debounce<T>(this IObservable<T> source, int delay = 300)
        {
            return source.Throttle(TimeSpan.FromMilliseconds(delay));
        }

        /// <summary>
        /// Adds the subscription to the collection that disposes it (e.g. a screen's CloseDisposable).
        /// </summary>
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> disposables) where T : IDisposable
        {
            disposables.Add(disposable);
            return disposable;
        }

        /// <summary>
        /// The new values of one property of the source, each time it notifies a change of it.
        /// </summary>
        public static IObservable<TProperty> OnPropertyChanges<TSource, TProperty>(this TSource source, Expression<Func<TSource, TProperty>> property)
            where TSource : INotifyPropertyChanged
        {
            var propertyName = ((MemberExpression)property.Body).Member.Name;
            var getValue = property.Compile();

            return Observable
                .FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    handler => source.PropertyChanged += handler,
                    handler => source.PropertyChanged -= handler)
                .Where(e => string.IsNullOrEmpty(e.EventArgs.PropertyName) || e.EventArgs.PropertyName == propertyName)
                .Select(_ => getValue(source));
        }

        public static IObservable<NotifyCollectionChangedEventArgs> CollectionChangedAsObservable(this INotifyCollectionChanged source)
        {
            return Observable
                .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    handler => source.CollectionChanged += handler,
                    handler => source.CollectionChanged -= handler)
                .Select(e => e.EventArgs);
        }

        /// <summary>
        /// Starts the sequence with the value when the condition holds.
        /// </summary>
        public static IObservable<T> StartWithIf<T>(this IObservable<T> source, bool condition, T value)
        {
            return condition ? source.StartWith(value) : source;
        }
    }
}
