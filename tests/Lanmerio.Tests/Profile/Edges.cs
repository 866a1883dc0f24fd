/*
 * Provides the test doubles and helpers that the profile tests share. Edge<T> is a DispatchProxy
 * that implements any interface. It looks up an answer by method name, records every call, and
 * wraps plain answers or exceptions into tasks for async methods. MemoryCache keeps the device
 * cache in one dictionary. Edges builds a token service from an Edge, a request executor on top of
 * it, Refit's error exception, and a polling wait for work that finishes on a scheduler. A test
 * creates an Edge, passes its Api to the code under test, and then inspects Calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Refit;

namespace Lanmerio.Tests.Profile;

/// <summary>
/// Hand-written double of an outside edge (a Refit API, a platform service): answers the methods
/// named in the test, records every call, and gives the default (a completed task) for the rest.
/// </summary>
public class Edge<T> : DispatchProxy where T : class
{
    /// <summary>
    /// Answers are keyed by method name alone, so overloads of one name share an answer. In Create,
    /// a later entry with the same name replaces an earlier one.
    /// </summary>
    private readonly Dictionary<string, Func<object[], object>> _answers = new();
    /// <summary>
    /// Guarded by a lock in Invoke because calls can arrive from scheduler threads.
    /// </summary>
    public List<(string Method, object[] Args)> Calls { get; } = new();

    /// <summary>
    /// With no answers given, every method returns the defaults described in Invoke.
    /// </summary>
    public static (T Api, Edge<T> Edge) Create(params (string Method, Func<object[], object> Answer)[] answers)
    {
        // DispatchProxy generates a type that implements T and derives from Edge<T>. The same
        // object is therefore returned twice, once as the API and once as the recorder.
        var api = Create<T, Edge<T>>();
        // The cast goes through object because the compiler cannot relate T to Edge<T>, even
        // though the runtime object is both.
        var edge = (Edge<T>)(object)api;
        foreach (var (method, answer) in answers)
            edge._answers[method] = answer;
        return (api, edge);
    }

    protected override object Invoke(MethodInfo method, object[] args)
    {
        // The call is recorded before the answer runs, so a request whose answer throws still
        // appears in Calls. The gift card test relies on this when it asserts that no call was
        // made.
        lock (Calls)
            Calls.Add((method.Name, args));
        var type = method.ReturnType;
        if (_answers.TryGetValue(method.Name, out var answer))
        {
            // An answer's exception becomes a faulted task only when the method returns a task, so
            // the caller sees it on await as it would from Refit. For other return types the
            // exception leaves Invoke directly.
            try
            {
                var value = answer(args);
                // Suppose an answer returns a DTO for a method typed Task<DTO>. The DTO is wrapped
                // by FromResult. An answer that already returns a Task is passed through, and a
                // non-task return type gets the value as it is.
                return typeof(Task).IsAssignableFrom(type) && value is not Task ? FromResult(type, value) : value;
            }
            catch (Exception e) when (typeof(Task).IsAssignableFrom(type))
            {
                return FromException(type, e);
            }
        }

        // A method with no answer gets one of four defaults. Task gets a completed task, Task<R>
        // gets a completed task holding R's default, a value type gets its default instance, and
        // anything else gets null.
        if (type == typeof(Task))
            return Task.CompletedTask;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            return FromResult(type, null);
        // typeof(void) counts as a value type, so it is excluded here so that no attempt is made
        // to create an instance of it.
        return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }

    /// <summary>
    /// Task.FromResult is closed over the result type through reflection because that type is only
    /// known at run time. A null answer for a value type, such as Task&lt;int&gt;, becomes 0
    /// instead.
    /// </summary>
    private static object FromResult(Type taskType, object value)
    {
        var resultType = taskType.GetGenericArguments()[0];
        if (value == null && resultType.IsValueType)
            value = Activator.CreateInstance(resultType);
        return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(resultType).Invoke(null, new[] { value });
    }

    private static object FromException(Type taskType, Exception e)
    {
        if (!taskType.IsGenericType)
            return Task.FromException(e);
        // Picks the generic Task.FromException<TResult> overload so the faulted task matches the
        // method's Task<R> type.
        return typeof(Task).GetMethods().First(m => m.Name == nameof(Task.FromException) && m.IsGenericMethod)
            .MakeGenericMethod(taskType.GetGenericArguments()[0]).Invoke(null, new object[] { e });
    }
}

/// <summary>
/// The device's key-value cache, kept in memory.
/// </summary>
public class MemoryCache : ICache
{
    /// <summary>
    /// Kept public so tests can read what was stored, as the support chat test does with its
    /// history key.
    /// </summary>
    public readonly Dictionary<string, object> Values = new();

    /// <summary>
    /// A missing key gives default(T). A stored value of another type fails the cast.
    /// </summary>
    public Task<T> TryGet<T>(string key) => Task.FromResult(Values.TryGetValue(key, out var v) ? (T)v : default);

    /// <summary>
    /// Expiration is ignored, and saving overwrites any earlier value for the key.
    /// </summary>
    public Task Save<T>(string key, T value, TimeSpan? expiration = null)
    {
        Values[key] = value;
        return Task.CompletedTask;
    }

    public Task Remove(params string[] keys)
    {
        foreach (var key in keys)
            Values.Remove(key);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Any present key reports the current time, so cached entries always look freshly created.
    /// </summary>
    public Task<DateTimeOffset?> GetCreatedAt(string key) =>
        Task.FromResult(Values.ContainsKey(key) ? DateTimeOffset.Now : (DateTimeOffset?)null);

    /// <summary>
    /// The secure variants use the same dictionary, so a secure entry and a plain entry with the
    /// same key are one entry.
    /// </summary>
    public Task<T> TryGetSecure<T>(string key) => TryGet<T>(key);

    public Task SaveSecure<T>(string key, T value, TimeSpan? expiration = null) => Save(key, value, expiration);

    public Task DeleteSecure(string key) => Remove(key);

    /// <summary>
    /// Downloads always fail with an "offline" result.
    /// </summary>
    public Task<Result<byte[]>> DownloadFrom(string url) => Task.FromResult(Result.Failure<byte[]>("offline"));
}

public static class Edges
{
    /// <summary>
    /// The signed-in user's stored token (the sign-in itself is outside these tests).
    /// </summary>
    public static ITokenService SignedIn() =>
        Edge<ITokenService>.Create(
            ("SavedToken80", _ => Result.Success<TokenModel, DomainError>(new TokenModel("token-80", TokenLevel.L80))),
            ("Token10", _ => Result.Success<TokenModel, DomainError>(new TokenModel("token-10", TokenLevel.L10))),
            ("Token20", _ => Result.Success<TokenModel, DomainError>(new TokenModel("token-20", TokenLevel.L20)))).Api;

    /// <summary>
    /// Defaults to the SignedIn token service, whose level 80 token the services under test send as
    /// "token-80".
    /// </summary>
    public static RequestExecutor Executor(ITokenService tokens = null) =>
        new(tokens ?? SignedIn(), new PolicyProvider());

    /// <summary>
    /// What Refit throws for an answer with an unsuccessful status and a JSON body.
    /// </summary>
    public static ApiException HttpError(HttpStatusCode status, string json)
    {
        // The URL is only needed so that Refit has a request to attach to the exception.
        var request = new HttpRequestMessage(HttpMethod.Get, "https://api.test/");
        var response = new HttpResponseMessage(status)
        {
            RequestMessage = request,
            Content = new StringContent(json, Encoding.UTF8, "application/json")
        };
        // ApiException.Create is asynchronous, but it is waited on here so that the helper can be
        // used inside a throw expression in a synchronous answer. The Newtonsoft serializer is
        // what later reads the JSON error body.
        return ApiException.Create(request, HttpMethod.Get, response,
            new RefitSettings(new NewtonsoftJsonContentSerializer())).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Commands run their work on a scheduler: waits until the screen shows the expected state.
    /// </summary>
    public static async Task Eventually(Func<bool> condition)
    {
        // Polls every 10 ms for at most 5 seconds. If the condition is already true, the method
        // returns without any delay.
        var until = DateTime.UtcNow.AddSeconds(5);
        while (!condition())
        {
            // The timeout is raised only after the deadline has passed with the condition still
            // false.
            if (DateTime.UtcNow > until)
                throw new TimeoutException("The expected state never came.");
            await Task.Delay(10);
        }
    }
}
