/*
 * Extension helpers for sequences: wrapping one value as a sequence, finding positions, counting
 * and indexing, filtering out nulls, a depth-limited search through nested children, and taking
 * items from the end. Counting and indexing use ICollection or IList when the source has them and
 * otherwise walk the enumerator. Both TakeEnd overloads build on the non-generic Count, so a
 * source that is not an ICollection is enumerated once to count and again when the result is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lanmerio.Common.Extensions
{
    public static class IEnumerableExtensions
    {
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// Compares with EqualityComparer&lt;T&gt;.Default, so a null item matches a null element;
        /// e.g. "b" in [a, b, b] gives 1, and no match gives -1.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, T item)
        {
            var i = 0;
            foreach (var t in source)
            {
                if (EqualityComparer<T>.Default.Equals(item, t))
                    return i;
                i++;
            }

            return -1;
        }

        /// <summary>
        /// Returns the count of the Enumerable without creating a tolist first
        /// </summary>
        /// <param name="enumerable"></param>
        /// <returns></returns>
        public static int Count(this IEnumerable enumerable)
        {
            if (enumerable == null)
                return 0;

            if (enumerable is ICollection iCol)
                return iCol.Count;

            // Non-collections are enumerated to the end, so an endless sequence never returns
            // here.
            var enumerator = enumerable.GetEnumerator();
            var count = 0;
            while (enumerator.MoveNext())
                count++;
            return count;
        }

        public static object ElementAt(this IEnumerable items, int position)
        {
            if (items == null)
                return null;

            if (items is IList iList)
                return iList[position];

            // MoveNext runs position + 1 times so that Current lands on the zero-based element;
            // position 2 calls it three times.
            var itemsEnumerator = items.GetEnumerator();
            for (var index = 0; index <= position; index++)
                itemsEnumerator.MoveNext();
            return itemsEnumerator.Current;
        }

        /// <summary>
        /// Returns a new enumerable removing nulls
        /// </summary>
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> enumerable) where T : class =>
            enumerable.Where(e => e != null).Select(e => e);

        /// <summary>
        /// The selector runs for every item before filtering, so only the nulls it produces are
        /// dropped.
        /// </summary>
        public static IEnumerable<TResult> SelectNotNull<TSource, TResult>(this IEnumerable<TSource> enumerable,
            Func<TSource, TResult> selector) where TResult : class =>
            enumerable.Select(selector).Where(x => x != null).Cast<TResult>();

        public static TSource? FirstOrDefaultRecursive<TSource>(this IEnumerable<TSource> self, Func<TSource, bool> predicate,
            Func<TSource, IEnumerable<TSource>> childEnumerableSelector,
            int maxDepth = 10) where TSource : class
        {
            return FirstOrDefaultRecursive(self, predicate, childEnumerableSelector, 0, maxDepth);
        }

        /// <summary>
        /// Each level is first searched as a whole with the predicate, then each child sequence in
        /// turn; with maxDepth 10 depths 0 to 9 are searched, and maxDepth 0 returns null at once.
        /// </summary>
        private static TSource? FirstOrDefaultRecursive<TSource>(IEnumerable<TSource> self,
            Func<TSource, bool> predicate,
            Func<TSource, IEnumerable<TSource>> childEnumerableSelector, int depth, int maxDepth)
            where TSource : class
        {
            if (depth >= maxDepth)
                return null;

            var first = self.FirstOrDefault(predicate);
            if (first != null)
                return first;

            // Enumerates this level a second time, after the predicate search above.
            foreach (var source in self)
            {
                var childEnumerable = childEnumerableSelector(source);
                if (childEnumerable == null)
                    continue;

                var result = FirstOrDefaultRecursive(childEnumerable, predicate, childEnumerableSelector, depth + 1,
                    maxDepth);
                if (result != null)
                    return result;
            }

            return null;
        }

        public static ICollection<T> TakeSafe<T>(this ICollection<T> collection, int count)
        {
            // Returns the same instance when it already fits, otherwise a new list of the first
            // count items.
            if (collection.Count <= count)
                return collection;

            return collection.Take(count).ToList();
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        /// <summary>
        /// Runs the action eagerly over every item and returns the same enumerable instance.
        /// </summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
                action(item);
            return enumerable;
        }

        /// <summary>
        /// Take last count items of an enumerable faster than collection.Skip(collection.Count - count)
        /// </summary>
        public static IEnumerable<T> TakeEnd<T>(this IEnumerable<T> enumerable, int count)
        {
            var c = Count(enumerable);
            // With 10 items and count 3, skips 7 and yields the last three.
            return c <= count ? enumerable : enumerable.Skip(c - count);
        }

        /// <summary>
        /// Take last count items of an enumerable with an end offset faster than collection.Skip(collection.Count - offset - count)
        /// </summary>
        public static IEnumerable<T> TakeEnd<T>(this IEnumerable<T> enumerable, int count, int endOffset)
        {
            // With 10 items, count 3 and endOffset 2, c is 8, so the last five items are taken and
            // their first three kept. With 4 items, c is 2 and the first two are returned.
            var c = Count(enumerable) - endOffset;
            if (c <= count)
                return enumerable.Take(c);

            return TakeEnd(enumerable, count + endOffset).Take(count);
        }

        public static bool ContainsIgnoreCase(this IEnumerable<string> enumerable, string str)
        {
            // Stops at the first string that EqualsIgnoreCase accepts.
            return enumerable.Any(s => StringExtensions.EqualsIgnoreCase(s, str));
        }
    }
}
