using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace Lanmerio.Common.Extensions
{
    public static class RxTaskExtensions
    {
        /// <summary>
        /// Performs an asynchronous task for each element produced by the source observable, but ensures that tasks
        /// do not overlap and that the latest element is not lost if the source produces elements while a task is active.
        /// Processing continues with the latest element received during the active task.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <typeparam name="T">The type of elements produced by the source sequence.</typeparam>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the execution of the onNextAsync function, with only the latest element retained if a task is active.</returns>
        public static IObservable<Unit> PerformSamplingTask<T>(this IObservable<T> source, Func<T, Task> onNextAsync, IScheduler? scheduler = null)
        {
            if (onNextAsync == null)
            {
                throw new ArgumentNullException(nameof(onNextAsync));
            }

            if (scheduler == null)
            {
                scheduler = CurrentContextScheduler();
            }

            // The single slot holds only the newest pending element; each arrival overwrites it,
            // so elements that arrive while a task runs collapse into one run with the latest
            // value.
            Func<Task>? nextTask = null;
            var gate = new object();
            return source
                .Where(
                    x =>
                    {
                        // Only an arrival that finds the slot empty passes the filter and queues a
                        // run; later arrivals just replace the closure, so at most one run is
                        // queued per empty slot.
                        lock (gate)
                        {
                            var isNextEmpty = nextTask == null;
                            nextTask = () => onNextAsync(x);
                            return isNextEmpty;
                        }
                    })
                .Select(
                    _ =>
                        Observable.FromAsync(
                            () =>
                            {
                                // The closure is read when Concat subscribes, so it runs the
                                // latest element stored by then, not the element that queued it.
                                // Clearing the slot when the run starts, not when it ends, lets an
                                // element arriving during the task queue exactly one follow-up run.
                                Func<Task>? run;
                                lock (gate)
                                {
                                    run = nextTask;
                                    nextTask = null;
                                }
                                return run?.Invoke()!;
                            },
                            scheduler))
                .Concat();
        }

        /// <summary>
        /// Performs an asynchronous task for each element produced by the source observable, but ensures that tasks
        /// do not overlap and that the latest element is not lost if the source produces elements while a task is active.
        /// Processing continues with the latest element received during the active task.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the execution of the onNextAsync function, with only the latest element retained if a task is active.</returns>
        public static IObservable<Unit> PerformSamplingTask<T>(this IObservable<T> source, Func<Task> onNextAsync, IScheduler? scheduler = null)
        {
            return source.PerformSamplingTask(_ => onNextAsync(), scheduler);
        }

        ///<inheritdoc cref="PerformSamplingTask{T}(IObservable{T}, Func{Task}, IScheduler?)" />
        public static IObservable<TResult> PerformSamplingTask<T, TResult>(this IObservable<T> source, Func<T, Task<TResult>> onNextAsync, IScheduler? scheduler = null)
        {
            if (onNextAsync == null)
            {
                throw new ArgumentNullException(nameof(onNextAsync));
            }

            if (scheduler == null)
            {
                scheduler = CurrentContextScheduler();
            }

            // Same single-slot scheme as the non-generic overload, with each run producing a
            // result.
            Func<Task<TResult>>? nextTask = null;
            var gate = new object();
            return source
                .Where(
                    x =>
                    {
                        lock (gate)
                        {
                            var isNextEmpty = nextTask == null;
                            nextTask = () => onNextAsync(x);
                            return isNextEmpty;
                        }
                    })
                .Select(
                    _ =>
                        Observable.FromAsync(
                            () =>
                            {
                                Func<Task<TResult>>? run;
                                lock (gate)
                                {
                                    run = nextTask;
                                    nextTask = null;
                                }
                                return run?.Invoke()!;
                            },
                            scheduler))
                .Concat();
        }

        ///<inheritdoc cref="PerformSamplingTask{T}(IObservable{T}, Func{Task}, IScheduler?)" />
        public static IObservable<TResult> PerformSamplingTask<T, TResult>(this IObservable<T> source, Func<Task<TResult>> onNextAsync, IScheduler? scheduler = null)
        {
            return source.PerformSamplingTask(_ => onNextAsync(), scheduler);
        }

        /// <summary>
        /// Performs an asynchronous debouncing task for each element produced by the source observable.
        /// Similar to PerformSamplingTask but ignores all elements received while a task is active.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <typeparam name="T">The type of elements produced by the source sequence.</typeparam>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the execution of the onNextAsync function for each element, where elements received during active tasks are ignored.</returns>
        public static IObservable<Unit> PerformDebouncingTask<T>(this IObservable<T> source, Func<T, Task> onNextAsync, IScheduler? scheduler = null)
        {
            if (onNextAsync == null)
            {
                throw new ArgumentNullException(nameof(onNextAsync));
            }

            if (scheduler == null)
            {
                scheduler = CurrentContextScheduler();
            }

            // Non-null while a task is queued or running; the filter below drops every element
            // seen in that window.
            IObservable<Unit>? activeTaskObservable = null;

            return source
                .Where(x => activeTaskObservable == null)
                .Select(
                    x =>
                    {
                        // Finally clears the flag when the run completes or fails, so the next
                        // element after that starts a new run.
                        activeTaskObservable =
                            Observable.FromAsync(() => onNextAsync(x), scheduler)
                                .Finally(() => activeTaskObservable = null);

                        return activeTaskObservable;
                    })
                .Concat();
        }

        /// <summary>
        /// Performs an asynchronous debouncing task for each element produced by the source observable.
        /// Similar to PerformSamplingTask but ignores all elements received while a task is active.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the execution of the onNextAsync function for each element, where elements received during active tasks are ignored.</returns>
        public static IObservable<Unit> PerformDebouncingTask<T>(this IObservable<T> source, Func<Task> onNextAsync, IScheduler? scheduler = null)
        {
            return source.PerformDebouncingTask(_ => onNextAsync(), scheduler);
        }

        /// <summary>
        /// Performs an asynchronous debouncing task for each element produced by the source observable.
        /// Similar to PerformSamplingTask but ignores all elements received while a task is active.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <typeparam name="T">The type of elements produced by the source sequence.</typeparam>
        /// <typeparam name="TResult">The type of the result returned by the asynchronous task.</typeparam>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the execution of the onNextAsync function for each element, where elements received during active tasks are ignored.</returns>
        public static IObservable<TResult> PerformDebouncingTask<T, TResult>(this IObservable<T> source, Func<T, Task<TResult>> onNextAsync, IScheduler? scheduler = null)
        {
            if (onNextAsync == null)
            {
                throw new ArgumentNullException(nameof(onNextAsync));
            }

            if (scheduler == null)
            {
                scheduler = CurrentContextScheduler();
            }

            // Same flag scheme as the Unit overload; elements arriving while a result is pending
            // are discarded, not kept.
            IObservable<TResult>? activeTaskObservable = null;

            return source
                .Where(x => activeTaskObservable == null)
                .Select(
                    x =>
                    {
                        activeTaskObservable =
                            Observable.FromAsync(() => onNextAsync(x), scheduler)
                                .Finally(() => activeTaskObservable = null);

                        return activeTaskObservable;
                    })
                .Concat();
        }

        /// <summary>
        /// Performs an asynchronous debouncing task for each element produced by the source observable.
        /// Similar to PerformSamplingTask but ignores all elements received while a task is active.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <typeparam name="TResult">The type of the result returned by the asynchronous task.</typeparam>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the execution of the onNextAsync function for each element, where elements received during active tasks are ignored.</returns>
        public static IObservable<TResult> PerformDebouncingTask<T, TResult>(this IObservable<T> source, Func<Task<TResult>> onNextAsync, IScheduler? scheduler = null)
        {
            return source.PerformDebouncingTask(_ => onNextAsync(), scheduler);
        }

        /// <summary>
        /// Performs an asynchronous task for each element produced by the source observable.
        /// Tasks are executed one after another, in the order the elements arrive.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <typeparam name="T">The type of elements produced by the source sequence.</typeparam>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the sequential execution of the onNextAsync function for each element.</returns>
        public static IObservable<Unit> PerformTask<T>(this IObservable<T> source, Func<T, Task> onNextAsync, IScheduler? scheduler = null)
        {
            if (onNextAsync == null)
            {
                throw new ArgumentNullException(nameof(onNextAsync));
            }

            if (scheduler == null)
            {
                scheduler = CurrentContextScheduler();
            }

            // Every element gets its own run; Concat queues them in arrival order and never drops
            // one.
            return source
                .Select(
                    x => Observable.FromAsync(() => onNextAsync(x), scheduler)
                ).Concat();
        }

        /// <summary>
        /// Performs an asynchronous task for each element produced by the source observable.
        /// Tasks are executed one after another, in the order the elements arrive.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <typeparam name="T">The type of elements produced by the source sequence.</typeparam>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the sequential execution of the onNextAsync function for each element.</returns>
        public static IObservable<Unit> PerformTask<T>(this IObservable<T> source, Func<Task> onNextAsync, IScheduler? scheduler = null)
        {
            return source.PerformTask(_ => onNextAsync(), scheduler);
        }

        /// <summary>
        /// Performs an asynchronous task for each element produced by the source observable.
        /// Tasks are executed one after another, in the order the elements arrive.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <typeparam name="T">The type of elements produced by the source sequence.</typeparam>
        /// <typeparam name="TResult">The type of the result returned by the asynchronous task.</typeparam>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the sequential execution of the onNextAsync function for each element.</returns>
        public static IObservable<TResult> PerformTask<T, TResult>(this IObservable<T> source, Func<T, Task<TResult>> onNextAsync, IScheduler? scheduler = null)
        {
            if (onNextAsync == null)
            {
                throw new ArgumentNullException(nameof(onNextAsync));
            }

            if (scheduler == null)
            {
                scheduler = CurrentContextScheduler();
            }

            // Like the Unit overload, results come out in the same order as the source elements.
            return source
                .Select(
                    x => Observable.FromAsync(() => onNextAsync(x), scheduler)
                ).Concat();
        }

        /// <summary>
        /// Performs an asynchronous task for each element produced by the source observable.
        /// Tasks are executed one after another, in the order the elements arrive.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <typeparam name="TResult">The type of the result returned by the asynchronous task.</typeparam>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the sequential execution of the onNextAsync function for each element.</returns>
        public static IObservable<TResult> PerformTask<T, TResult>(this IObservable<T> source, Func<Task<TResult>> onNextAsync, IScheduler? scheduler = null)
        {
            return source.PerformTask(_ => onNextAsync(), scheduler);
        }

        /// <summary>
        /// Performs an asynchronous task for each element produced by the source observable,
        /// with each task being started concurrently as elements arrive, regardless of whether previous tasks are still running.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <typeparam name="T">The type of elements produced by the source sequence.</typeparam>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the execution of the onNextAsync function for each element, with concurrent processing.</returns>
        public static IObservable<Unit> PerformTaskConcurrent<T>(this IObservable<T> source, Func<T, Task> onNextAsync, IScheduler? scheduler = null)
        {
            if (onNextAsync == null)
            {
                throw new ArgumentNullException(nameof(onNextAsync));
            }

            if (scheduler == null)
            {
                scheduler = CurrentContextScheduler();
            }

            // SelectMany subscribes to each run at once, so runs may overlap and results come in
            // completion order, not arrival order.
            return source.SelectMany(
                x => Observable.FromAsync(() => onNextAsync(x), scheduler));
        }

        /// <summary>
        /// Performs an asynchronous task for each element produced by the source observable,
        /// with each task being started concurrently as elements arrive, regardless of whether previous tasks are still running.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <typeparam name="T">The type of elements produced by the source sequence.</typeparam>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the execution of the onNextAsync function for each element, with concurrent processing.</returns>
        public static IObservable<Unit> PerformTaskConcurrent<T>(this IObservable<T> source, Func<Task> onNextAsync, IScheduler? scheduler = null)
        {
            return source.PerformTaskConcurrent(_ => onNextAsync(), scheduler);
        }

        /// <summary>
        /// Performs an asynchronous task for each element produced by the source observable,
        /// with each task being started concurrently as elements arrive, regardless of whether previous tasks are still running.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <typeparam name="T">The type of elements produced by the source sequence.</typeparam>
        /// <typeparam name="TResult">The type of the result returned by the asynchronous task.</typeparam>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the execution of the onNextAsync function for each element, with concurrent processing.</returns>
        public static IObservable<TResult> PerformTaskConcurrent<T, TResult>(this IObservable<T> source, Func<T, Task<TResult>> onNextAsync, IScheduler? scheduler = null)
        {
            if (onNextAsync == null)
            {
                throw new ArgumentNullException(nameof(onNextAsync));
            }

            if (scheduler == null)
            {
                scheduler = CurrentContextScheduler();
            }

            // Results are emitted as each task finishes, so their order can differ from the source
            // order.
            return source.SelectMany(
                x => Observable.FromAsync(() => onNextAsync(x), scheduler));
        }

        /// <summary>
        /// Performs an asynchronous task for each element produced by the source observable,
        /// with each task being started concurrently as elements arrive, regardless of whether previous tasks are still running.
        /// Supports specifying a custom scheduler for task execution.
        /// </summary>
        /// <typeparam name="TResult">The type of the result returned by the asynchronous task.</typeparam>
        /// <param name="source">The source observable sequence.</param>
        /// <param name="onNextAsync">An asynchronous function to execute for each element produced by the source sequence.</param>
        /// <param name="scheduler">The scheduler to use for executing the tasks. If null, uses the current context scheduler or the default task pool scheduler.</param>
        /// <returns>An observable sequence that represents the execution of the onNextAsync function for each element, with concurrent processing.</returns>
        public static IObservable<TResult> PerformTaskConcurrent<T, TResult>(this IObservable<T> source, Func<Task<TResult>> onNextAsync, IScheduler? scheduler = null)
        {
            return source.PerformTaskConcurrent(_ => onNextAsync(), scheduler);
        }

        /// <summary>
        /// Returns an observable sequence that starts with a specified number of default elements followed by the source sequence.
        /// </summary>
        /// <typeparam name="T">The type of elements in the sequence.</typeparam>
        /// <param name="source">The source observable sequence which will follow the default elements.</param>
        /// <param name="count">The number of default elements to prepend to the sequence. Default is 1.</param>
        /// <returns>An observable sequence that begins with the specified number of default elements and then continues with the source sequence.</returns>
        /// <example>
        /// Example of using StartWithDefault to prepend default elements to a sequence:
        /// <code>
        /// var result = source.StartWithDefault(2);
        /// // result will initially produce two default elements followed by the elements of source.
        /// </code>
        /// </example>
        public static IObservable<T> StartWithDefault<T>(this IObservable<T> source, uint count = 1)
        {
            // The array holds count default values, e.g. count 2 yields two default(T) items
            // before the first source element; count 0 prepends nothing.
            return source.StartWith(new T[count]);
        }

        /// <summary>
        /// Captures the context at the time of the call, so runs return to the UI context when the
        /// operator is built on it, else go to the task pool.
        /// </summary>
        private static IScheduler CurrentContextScheduler()
        {
            return SynchronizationContext.Current != null
                ? new SynchronizationContextScheduler(SynchronizationContext.Current)
                : TaskPoolScheduler.Default;
        }
    }
}
