/*
 * Runs a callback on the target of a possibly null WeakReference, treating a null reference the
 * same way as a collected target.
 */
namespace Lanmerio.Common.Extensions
{
    public static class WeakReferenceExtensions
    {
        public static void Invoke<T>(this WeakReference<T>? @this, Action<T> action) where T : class
        {
            if (@this == null)
            {
                return;
            }

            if (@this.TryGetTarget(out T? target))
            {
                action(target);
            }
        }

        /// <summary>
        /// Unlike the action overload, the function always runs and receives null when there is no
        /// live target, so it must handle null and always supplies the result.
        /// </summary>
        public static R Invoke<T, R>(this WeakReference<T>? @this, Func<T?, R> func) where T : class
        {
            if (@this == null)
            {
                return func(null);
            }

            if (@this.TryGetTarget(out T? target))
            {
                return func(target);
            }

            return func(null);
        }

        /// <summary>
        /// Returns an already completed task when there is no target, so callers can await the
        /// result either way.
        /// </summary>
        public static Task InvokeAsync<T>(this WeakReference<T>? @this, Func<T, Task> asyncAction) where T : class
        {
            if (@this == null)
            {
                return Task.CompletedTask;
            }

            if (@this.TryGetTarget(out T? target))
            {
                return asyncAction(target);
            }

            return Task.CompletedTask;
        }
    }
}
