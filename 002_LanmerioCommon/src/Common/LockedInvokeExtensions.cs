/*
 * Runs a delegate while holding a Monitor lock on the instance itself, so it is serialized with
 * any other code that locks the same object. The class constraint is required because only
 * reference types can be locked.
 */
using System;

namespace Lanmerio.Common.Common
{
    public static class LockedInvokeExtensions
    {
        public static void LockedInvoke<T>(this T instance, Action<T> action) where T : class
        {
            lock (instance)
            {
                action(instance);
            }
        }

        public static TResult LockedInvoke<T, TResult>(this T instance, Func<T, TResult> action) where T : class
        {
            lock (instance)
            {
                return action(instance);
            }
        }
    }
}
