/*
 * Wraps network calls in policies from the policy provider and turns outcomes into Result values
 * carrying a ServiceError on failure. The public variants differ by timeout value (Timeout,
 * ExtendedTimeout or a caller-supplied one) and by timeout strategy. ExecuteWithToken first
 * fetches a token of the requested level and returns early without calling the request if that
 * fails. The retry variant adds up to three retries on connection errors, each attempt with its
 * own short timeout.
 */
using Polly;
using Refit;
using Polly.Retry;
using System.Net.Http;
using System.Net.Http.Headers;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Logs;
using CSharpFunctionalExtensions;
using Polly.Timeout;
using System;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using ConnectionError = Lanmerio.Common.Base.Errors.Service.ConnectionError;

namespace Lanmerio.Common.Networking;

public class RequestExecutor : IRequestExecutor
{
    /// <summary>
    /// Default, extended and per-retry-attempt timeouts, passed unchanged to DefaultPolicy, which
    /// defines their unit.
    /// </summary>
    private const int Timeout = 15;
    private const int ExtendedTimeout = 20;
    private const int RetryAttemptTimeout = 5;

    private readonly ITokenService _tokenService;
    private readonly IPolicyProvider _policyProvider;

    public RequestExecutor(ITokenService tokenService, IPolicyProvider policyProvider)
    {
        _tokenService = tokenService;
        _policyProvider = policyProvider;
    }

    public Task<Result<T, ServiceError>> Execute<T>(
        Func<CancellationToken, Task<T>> func,
        CancellationToken cancellationToken = default,
        TimeoutStrategy timeoutStrategy = TimeoutStrategy.Optimistic)
        where T : class =>
        Execute(func, Timeout, cancellationToken, timeoutStrategy);

    public Task<Result<T, ServiceError>> ExecuteWithExtendedTimeout<T>(
        Func<CancellationToken, Task<T>> func,
        CancellationToken cancellationToken = default,
        TimeoutStrategy timeoutStrategy = TimeoutStrategy.Optimistic)
        where T : class =>
        Execute(func, ExtendedTimeout, cancellationToken, timeoutStrategy);

    public Task<Result<T, ServiceError>> ExecuteWithCustomTimeout<T>(
        Func<CancellationToken, Task<T>> func, 
        int timeout, 
        CancellationToken cancellationToken = default,
        TimeoutStrategy timeoutStrategy = TimeoutStrategy.Optimistic)
        where T : class =>
        Execute(func, timeout, cancellationToken, timeoutStrategy);

    /// <summary>
    /// Dispatches by strategy; any enum value other than the two named ones throws instead of
    /// returning a failed Result.
    /// </summary>
    private Task<Result<T, ServiceError>> Execute<T>(
        Func<CancellationToken, Task<T>> func,
        int timeout,
        CancellationToken cancellationToken = default,
        TimeoutStrategy timeoutStrategy = TimeoutStrategy.Optimistic)
        where T : class =>
        timeoutStrategy switch
        {
            TimeoutStrategy.Optimistic => ExecuteOptimistic(func, timeout, cancellationToken),
            TimeoutStrategy.Pessimistic => ExecutePessimistic(func, timeout, cancellationToken),
            _ => throw new ArgumentOutOfRangeException(nameof(timeoutStrategy))
        };

    /// <summary>
    /// CatchErrors turns the request's Task&lt;T&gt; into the Result the policy works on; unlike
    /// the pessimistic path, exceptions thrown by the policy itself are not caught here.
    /// </summary>
    private async Task<Result<T, ServiceError>> ExecuteOptimistic<T>(
        Func<CancellationToken, Task<T>> func,
        int timeout,
        CancellationToken cancellationToken = default)
        where T : class =>
        await _policyProvider.DefaultPolicy<T>(timeout, TimeoutStrategy.Optimistic)
            .ExecuteAsync(t => func(t).CatchErrors(), cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// With a pessimistic timeout, exceptions that escape the policy are converted by
    /// ExceptionToFailure into a failed Result rather than propagated.
    /// </summary>
    private async Task<Result<T, ServiceError>> ExecutePessimistic<T>(
        Func<CancellationToken, Task<T>> func,
        int timeout,
        CancellationToken cancellationToken = default) where T : class
    {
        try
        {
            return await _policyProvider.DefaultPolicy<T>(timeout, TimeoutStrategy.Pessimistic)
                .ExecuteAsync(t => func(t).CatchErrors(), cancellationToken).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            return await e.ExceptionToFailure<T>();
        }
    }

    public async Task<Result<T, ServiceError>> ExecuteWithToken<T>(
        Func<CancellationToken, TokenModel, Task<T>> func,
        TokenLevel tokenNumber = TokenLevel.L80,
        CancellationToken cancellationToken = default)
        where T : class
    {
        // GetTokenByNumber already wraps token errors into ServiceError, so a token failure
        // returns without ever running func.
        Result<TokenModel, ServiceError> token = await GetTokenByNumber(tokenNumber, _tokenService)
            .ConfigureAwait(false);
        if (token.IsFailure)
        {
            return Result.Failure<T, ServiceError>(token.Error);
        }
        
        // Always the default timeout and optimistic strategy; the token is fetched once, outside
        // the policy, so every execution the policy makes gets the same token.
        return await _policyProvider.DefaultPolicy<T>(Timeout, TimeoutStrategy.Optimistic)
            .ExecuteAsync(t => func(t, token.Value).CatchErrors(), cancellationToken).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Maps the level to its token source; an unknown value yields an UnknownError failure instead
    /// of throwing, and the second lambda wraps the DomainError into a ServiceError.
    /// </summary>
    private static async Task<Result<TokenModel, ServiceError>> GetTokenByNumber(
        TokenLevel tokenNumber,
        ITokenService tokenService) => (await (tokenNumber switch
        {
            TokenLevel.L10 => tokenService.Token10(),
            TokenLevel.L20 => tokenService.Token20(),
            TokenLevel.L80 => tokenService.SavedToken80(),
            _ => Task.FromResult(Result.Failure<TokenModel, DomainError>(new UnknownError { Message = "Invalid value of tokenNumber" }))
        }).ConfigureAwait(false))
        .Map(x => x, x => x.WrapIntoServiceError());
    
    /// <summary>
    /// Retry is the outer policy, so each attempt runs inside its own DefaultPolicy with
    /// RetryAttemptTimeout. Only failed Results whose error is ConnectionError trigger a retry;
    /// RetryAsync(3) allows three retries, at most four attempts in total.
    /// </summary>
    public async Task<Result<T, ServiceError>> ExecuteWithRetryOnConnectionErrorPolicy<T>(
        Func<CancellationToken, Task<T>> func,
        CancellationToken cancellationToken = default)
        where T : class =>
        await Policy.HandleResult
            <Result<T, ServiceError>>(r => r.IsFailure && r.Error is ConnectionError).RetryAsync(3)
        .WrapAsync(_policyProvider.DefaultPolicy<T>(RetryAttemptTimeout, TimeoutStrategy.Optimistic))
        .ExecuteAsync(t => func(t).CatchErrors(), cancellationToken).ConfigureAwait(false);
}
