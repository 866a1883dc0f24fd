// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): MainThread runs
// work on the app's main (UI) loop.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Maui.ApplicationModel
{
    public static class MainThread
    {
        private static SynchronizationContext _mainContext;
        private static int _mainThreadId;

        /// <summary>
        /// Stand-in-only member (the device has its own main looper): the host's main loop sets it to its
        /// SynchronizationContext, from the thread that loop runs on, which is then the main thread; work
        /// from other threads is posted to it. While it is null, work runs inline on the calling thread, as in
        /// plain unit tests.
        /// </summary>
        public static SynchronizationContext MainContext
        {
            get => _mainContext;
            set
            {
                _mainThreadId = Environment.CurrentManagedThreadId;
                _mainContext = value;
            }
        }

        public static bool IsMainThread
        {
            get
            {
                var context = _mainContext;
                return context == null
                    || Environment.CurrentManagedThreadId == _mainThreadId
                    || SynchronizationContext.Current == context;
            }
        }

        /// <summary>Runs the action at once when on the main thread, else queues it to the main loop.</summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
                action();
            else
                _mainContext.Post(_ => action(), null);
        }

        public static Task InvokeOnMainThreadAsync(Action action) =>
            InvokeOnMainThreadAsync(() =>
            {
                action();
                return true;
            });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            if (IsMainThread)
            {
                try
                {
                    return Task.FromResult(func());
                }
                catch (Exception ex)
                {
                    return Task.FromException<T>(ex);
                }
            }
            var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            _mainContext.Post(_ =>
            {
                try
                {
                    completion.SetResult(func());
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            }, null);
            return completion.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) =>
            InvokeOnMainThreadAsync<Task>(funcTask).Unwrap();

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) =>
            InvokeOnMainThreadAsync<Task<T>>(funcTask).Unwrap();
    }
}
