/*
 * Continuation helpers that pipe a value or an awaited task result into a sync or async function,
 * or run an async side effect and pass the value on. Every await uses ConfigureAwait(false), so
 * continuations do not resume on the captured context.
 */
using System;
using System.Threading.Tasks;

namespace Lanmerio.Common.Extensions;

public static class FunctionalExtensions
{
    public static async Task<TResult> ToAsync<TSource, TResult>(
        this Task<TSource> sourceTask,
        Func<TSource, Task<TResult>> function)
    {
        var source = await sourceTask.ConfigureAwait(false);
        return await function(source).ConfigureAwait(false);
    }
        
    public static async Task<TResult> ToAsync<TSource, TResult>(
        this Task<TSource> sourceTask,
        Func<TSource, TResult> function)
    {
        var source = await sourceTask.ConfigureAwait(false);
        return function(source);
    }

    public static async Task<TResult> ToAsync<TSource, TResult>(
        this TSource source,
        Func<TSource, Task<TResult>> function)
    {
        return await function(source).ConfigureAwait(false);
    }
        
    /// <summary>
    /// Not an extension method: call it as FunctionalExtensions.DoAsync(value, action).
    /// </summary>
    public static async Task<TSource> DoAsync<TSource> (TSource source, 
        Func<TSource, Task> asyncAction)
    {
        await asyncAction(source).ConfigureAwait(false);
        return source;
    }

    public static async Task<TSource> DoAsync<TSource>(this Task<TSource> sourceTask, 
        Func<TSource, Task> asyncAction)
    {
        var source = await sourceTask.ConfigureAwait(false);
        await asyncAction(source).ConfigureAwait(false);
        // sourceTask has already completed, so awaiting it again returns the same result without
        // running anything again.
        return await sourceTask.ConfigureAwait(false);
    }
}
