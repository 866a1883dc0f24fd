/*
 * Declares a factory for a Polly policy over Result values, with a timeout in seconds that
 * defaults to Timeouts.DEFAULT_REQUEST. Optimistic timeout relies on the wrapped delegate
 * honouring the cancellation token that Polly passes.
 */
using Lanmerio.Common.Base.Errors.Service;
using CSharpFunctionalExtensions;
using Polly;
using Polly.Timeout;

namespace Lanmerio.Common.Networking;

public interface IPolicyProvider
{
    AsyncPolicy<Result<TResult, ServiceError>> DefaultPolicy<TResult>(
        int seconds = Timeouts.DEFAULT_REQUEST, 
        TimeoutStrategy timeoutStrategy = TimeoutStrategy.Optimistic);
}
