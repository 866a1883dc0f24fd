// Stand-in for the AsyncAwaitBestPractices package (not served by the registry): SafeFireAndForget runs a
// task without awaiting it at the call site; an exception it ends with goes to the call's onException and
// then to the handler set by SetDefaultExceptionHandling, and is not rethrown.
// The optional parameters are `in` so that the project's calls passing them with `ref` compile as well.
using System;
using System.Threading.Tasks;

namespace AsyncAwaitBestPractices
{
    public static class SafeFireAndForgetExtensions
    {
        private static Action<Exception> _defaultExceptionHandler;

        /// <summary>Handler called for every exception caught by SafeFireAndForget, after the call's own onException.</summary>
        public static void SetDefaultExceptionHandling(Action<Exception> onException)
        {
            _defaultExceptionHandler = onException ?? throw new ArgumentNullException(nameof(onException));
        }

        public static void SafeFireAndForget(this Task task, in Action<Exception> onException = null, in bool continueOnCapturedContext = false) =>
            Observe(task, continueOnCapturedContext, onException);

        public static void SafeFireAndForget(this ValueTask task, in Action<Exception> onException = null, in bool continueOnCapturedContext = false) =>
            Observe(task.AsTask(), continueOnCapturedContext, onException);

        private static async void Observe(Task task, bool continueOnCapturedContext, Action<Exception> onException)
        {
            try
            {
                await task.ConfigureAwait(continueOnCapturedContext);
            }
            catch (Exception ex)
            {
                onException?.Invoke(ex);
                _defaultExceptionHandler?.Invoke(ex);
            }
        }
    }
}
