using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Service;
using Polly;
using Polly.Timeout;

namespace Lanmerio.Common.Networking;

/// <summary>
/// The default policy is a plain timeout. With the optimistic strategy the delegate sees the
/// cancelled token and its own error handling turns that into a failed Result; with the
/// pessimistic one a TimeoutRejectedException is thrown to the caller.
/// </summary>
public class PolicyProvider : IPolicyProvider
{
    public AsyncPolicy<Result<TResult, ServiceError>> DefaultPolicy<TResult>(
        int seconds,
        TimeoutStrategy timeoutStrategy = TimeoutStrategy.Optimistic) =>
        Policy.TimeoutAsync<Result<TResult, ServiceError>>(seconds, timeoutStrategy);
}
