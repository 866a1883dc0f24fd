using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Base.Errors;
using Polly.Timeout;
using Refit;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.DTO;
using Polly;
using Polly.CircuitBreaker;

namespace Lanmerio.Common.Networking;

/// <summary>
/// Runs calls under the timeout policies and returns failures as ServiceError instead of throwing.
/// </summary>
public interface IRequestExecutor
{
    /// <summary>
    /// Асинхронно выполняет функцию запроса.
    /// </summary>
    /// <typeparam name="T">Тип возвращаемого значения.</typeparam>
    /// <param name="func">Функция запроса</param>
    /// <param name="cancellationToken">Токен отмены</param>
    /// <param name="timeoutStrategy">Стратегия таймаута</param>
    /// <returns>Результат выполнения запроса</returns>
    Task<Result<T, ServiceError>> Execute<T>(
        Func<CancellationToken, Task<T>> func,
        CancellationToken cancellationToken = default,
        TimeoutStrategy timeoutStrategy = TimeoutStrategy.Optimistic) where T : class;


    /// <summary>
    /// Асинхронно выполняет функцию запроса с увеличенным таймаутом.
    /// </summary>
    /// <typeparam name="T">Тип возвращаемого значения.</typeparam>
    /// <param name="func">Функция запроса</param>
    /// <param name="cancellationToken">Токен отмены</param>
    /// <param name="timeoutStrategy">Стратегия таймаута</param>
    /// <returns>Результат выполнения запроса</returns>
    Task<Result<T, ServiceError>> ExecuteWithExtendedTimeout<T>(
        Func<CancellationToken, Task<T>> func,
        CancellationToken cancellationToken = default,
        TimeoutStrategy timeoutStrategy = TimeoutStrategy.Optimistic) where T : class;

    /// <summary>
    /// Асинхронно выполняет функцию запроса с заданным таймаутом.
    /// </summary>
    /// <typeparam name="T">Тип возвращаемого значения.</typeparam>
    /// <param name="func">Функция запроса</param>
    /// <param name="timeout">Таймаут в секундах.</param>
    /// <param name="cancellationToken">Токен отмены</param>
    /// <param name="timeoutStrategy">Стратегия таймаута</param>
    /// <returns>Результат выполнения запроса</returns>
    Task<Result<T, ServiceError>> ExecuteWithCustomTimeout<T>(
        Func<CancellationToken, Task<T>> func,
        int timeout,
        CancellationToken cancellationToken = default,
        TimeoutStrategy timeoutStrategy = TimeoutStrategy.Optimistic) where T : class;

    /// <summary>
    /// Выполняет запрос с токеном.
    /// </summary>
    /// <typeparam name="T">Тип возвращаемого значения.</typeparam>
    /// <param name="func">Функция запроса</param>
    /// <param name="tokenNumber">Требуемый токен</param>
    /// <param name="cancellationToken">Токен отмены</param>
    /// <returns>Результат выполнения запроса</returns>
    Task<Result<T, ServiceError>> ExecuteWithToken<T>(
        Func<CancellationToken, TokenModel, Task<T>> func,
        TokenLevel tokenNumber = TokenLevel.L80,
        CancellationToken cancellationToken = default) where T : class;

    /// <summary>
    /// Выполняет запрос с обработкой временного отсутствия соединения.
    /// </summary>
    /// <typeparam name="T">Тип возвращаемого значения.</typeparam>
    /// <param name="func">Функция запроса</param>
    /// <param name="cancellationToken">Токен отмены</param>
    /// <returns>Результат выполнения запроса</returns>
    Task<Result<T, ServiceError>> ExecuteWithRetryOnConnectionErrorPolicy<T>(
        Func<CancellationToken, Task<T>> func,
        CancellationToken cancellationToken = default) where T: class;
}
