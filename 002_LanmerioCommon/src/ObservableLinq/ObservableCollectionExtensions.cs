/*
 * Extension methods that build live derived views (projection, filter, concatenation, grouping)
 * over an ObservableCollection or ReadOnlyObservableCollection. Each one constructs a collection
 * that follows its source's changes and hands it back through AsReadOnly, so callers can read and
 * observe the result but cannot edit it. SwitchTo instead edits an existing collection in place
 * until it matches a new sequence.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;

namespace ObservableLinq;

public static class ObservableCollectionExtensions
{
    #region AsReadOnly

    [NotNull]
    public static ReadOnlyObservableCollection<T> AsReadOnly<T>([NotNull] this ObservableCollection<T> source)
    {
        // The wrapper reads through to the source list rather than copying it, so later edits to
        // the source show up through it and raise its events.
        return new(source);
    }

    #endregion

    /// <summary>
    /// Rewrites items slot by slot so that unchanged positions raise no event. Only differing slots
    /// raise Replace, and the tail raises Add or Remove.
    /// </summary>
    public static void SwitchTo<T>([NotNull] this ObservableCollection<T> items, [NotNull] IEnumerable<T> newItems)
    {
        if (newItems == null) throw new ArgumentNullException(nameof(newItems));

        var index = 0;
        var oldCount = items.Count;
        foreach (var newItem in newItems)
        {
            if (index >= oldCount)
                items.Add(newItem);
            else if (!Equals(items[index], newItem))
                items[index] = newItem;

            index++;
        }

        // Example: items [a,b,c] and newItems [a,x] leave index at 2 and oldCount at 3, so only
        // RemoveAt(2) runs and the result is [a,x]. Removing from the end keeps the lower indices
        // valid.
        while (oldCount > index)
            items.RemoveAt(--oldCount);
    }

    #region Select

    [NotNull]
    public static ReadOnlyObservableCollection<TResult> ObservableSelect<TSource, TResult>(
        [NotNull] this ObservableCollection<TSource> source, [NotNull] Func<TSource, TResult> selector)
    {
        // The derived collection stays subscribed to the source; only the read-only wrapper
        // reaches the caller.
        return new ObservableSelectCollection<TSource, TResult>(source, selector).AsReadOnly();
    }

    [NotNull]
    public static ReadOnlyObservableCollection<TResult> ObservableSelect<TSource, TResult>(
        [NotNull] this ReadOnlyObservableCollection<TSource> source, [NotNull] Func<TSource, TResult> selector)
    {
        return new ObservableSelectCollection<TSource, TResult>(source, selector).AsReadOnly();
    }

    #endregion

    #region Where

    [NotNull]
    public static ReadOnlyObservableCollection<T> ObservableWhere<T>([NotNull] this ObservableCollection<T> source,
        [NotNull] Func<T, bool> predicate)
    {
        return new ObservableWhereCollection<T>(source, predicate).AsReadOnly();
    }

    [NotNull]
    public static ReadOnlyObservableCollection<T> ObservableWhere<T>(
        [NotNull] this ReadOnlyObservableCollection<T> source, [NotNull] Func<T, bool> predicate)
    {
        return new ObservableWhereCollection<T>(source, predicate).AsReadOnly();
    }

    #endregion

    #region Concat

    [NotNull]
    public static ReadOnlyObservableCollection<T> ObservableConcat<T>(
        [NotNull] this ObservableCollection<T> source, [NotNull] params ObservableCollection<T>[] other)
    {
        // Prepend puts the receiver first, so its items lead the result, followed by the others in
        // argument order.
        return new ObservableConcatCollection<T>(other.Prepend(source)).AsReadOnly();
    }

    [NotNull]
    public static ReadOnlyObservableCollection<T> ObservableConcat<T>(
        [NotNull] this ReadOnlyObservableCollection<T> source, [NotNull] params ReadOnlyObservableCollection<T>[] other)
    {
        return new ObservableConcatCollection<T>(other.Prepend(source)).AsReadOnly();
    }

    #endregion

    #region GroupBy

    [NotNull]
    public static ReadOnlyObservableCollection<IObservableGrouping<TKey, TElement>> ObservableGroupBy<TKey, TElement>(
        [NotNull] this ObservableCollection<TElement> source, [NotNull] Func<TElement, TKey> keySelector)
    {
        return new ObservableGroupCollection<TKey, TElement>(source, keySelector).AsReadOnly();
    }

    [NotNull]
    public static ReadOnlyObservableCollection<IObservableGrouping<TKey, TElement>> ObservableGroupBy<TKey, TElement>(
        [NotNull] this ReadOnlyObservableCollection<TElement> source, [NotNull] Func<TElement, TKey> keySelector)
    {
        return new ObservableGroupCollection<TKey, TElement>(source, keySelector).AsReadOnly();
    }

    #endregion
}
