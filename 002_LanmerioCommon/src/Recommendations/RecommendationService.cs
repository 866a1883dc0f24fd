/*
 * Fetches product lists for one recommendation algorithm. The algorithm sends its request to the
 * recommendation API with the device Udid, and the returned GimaIds are resolved into catalogue
 * products through the products repository for the algorithm's stock. When the algorithm yields a
 * cache key, the cache lookup and any request run under a one-slot semaphore, so concurrent
 * cacheable calls run one after another and a later caller can find what an earlier one saved.
 * Successful product lists are cached for the server's time, capped at MaxCacheTime. Failures are
 * logged and returned as Result values instead of exceptions.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.DTO;
using Lanmerio.Common.Recommendations.Models;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Recommendations;

internal class RecommendationService : IRecommendationService
{
    private const string Tag = nameof(RecommendationService);

    private readonly IDeviceService _deviceService;
    private readonly IRecommendationApiService _apiService;
    private readonly IProductsRepository _productsRepository;
    private readonly ICache _cache;
    private readonly ILogService _logService;
    /// <summary>
    /// A count of one means a single holder. The semaphore is shared by all keys, so even different
    /// cache keys wait for each other.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1);

    public RecommendationService(IDeviceService deviceService, IRecommendationApiService apiService,
        IProductsRepository productsRepository, ICache cache, ILogService logService)
    {
        _deviceService = deviceService;
        _apiService = apiService;
        _productsRepository = productsRepository;
        _cache = cache;
        _logService = logService;
    }

    public async Task<Result<Ecom.ProducModels.Product[], DomainError>> Get(IAlgorithm algorithm)
    {
        // если не удаётся составить ключ то, рекоммендации не кешируются
        string? cacheKey = GetCacheKey(algorithm);

        // A null, empty or whitespace key bypasses both cache and semaphore and calls Request with
        // a null key, so nothing is saved.
        if (!string.IsNullOrWhiteSpace(cacheKey))
        {
            // Sync semaphore to avoid collision from StockSelected call in startup screen
            await _semaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                Ecom.ProducModels.Product[]? products = await _cache.TryGet<Ecom.ProducModels.Product[]>(cacheKey).ConfigureAwait(false);
                if (products is not null)
                {
                    return Result.Success<Ecom.ProducModels.Product[], DomainError>(products);
                }
                else
                {
                    // The request runs while the semaphore is still held; finally releases it
                    // whether the request returns or throws.
                    return await Request(algorithm, cacheKey).ConfigureAwait(false);
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }
        return await Request(algorithm, null).ConfigureAwait(false);
    }

    // Нужно возвращать ошибки для корректного обновления View при необходимости
    private async Task<Result<Ecom.ProducModels.Product[], DomainError>> Request(IAlgorithm algorithm,
        string? cachekey,
        CancellationToken token = default)
    {
        string udid = _deviceService.Udid;
        // The algorithm decides how the API service is called; on failure the method returns
        // before the products repository is touched.
        Result<RecommendationResponse, DomainError> result = await algorithm.MapRequest(_apiService, udid, token).ConfigureAwait(false);
        if (result.IsFailure)
        {
            DomainError domainError = result.Error;
            string message =
                $"Ошибка при запросе рекомендаций - '{domainError.Message}' ({domainError.GetType().Name})";
            Log(message, true);
            return Result.Failure<Ecom.ProducModels.Product[], DomainError>(result.Error);
        }

        var response = result.Value;
        var recommendations = response.Recommendations;

        // Select is lazy, so the ids are enumerated only when the repository reads them.
        var gimaIds = recommendations.Select(x => x.GimaId);
        Result<Ecom.ProducModels.Product[], DomainError> products = await _productsRepository
            .GetProductsByGimaIdAsync(algorithm.StockId, gimaIds)
            .ConfigureAwait(false);

        if (products.IsSuccess) // кеширование только при успешном запросе
        {
            // API может в ответе не вернуть CacheControl при переполнении сервера
            // В таком случае это кеширование будет пропущено
            if (cachekey is not null && response.HasCacheControl)
            {
                // CacheTime is nullable and read through .Value, so HasCacheControl must be
                // checked first; e.g. 5 minutes from the server is capped to 2, while 30 seconds
                // is kept as is.
                await _cache.Save(cachekey, products.Value,
                    (response.CacheTime > RecommendationConfiguration.MaxCacheTime
                        ? RecommendationConfiguration.MaxCacheTime
                        : response.CacheTime).Value)
                    .ConfigureAwait(false);
            }

            // A count mismatch between recommended ids and found products is only logged at Info
            // level; the shorter list has already been cached and is still returned.
            int expected = recommendations.Length;
            int received = products.Value.Length;
            if (expected != received)
            {
                string message =
                    $"[{algorithm.Name}]: Несоответствие (RR - {expected}, Ecom - {received})";
                Log(message);
            }
        }
        else
        {
            DomainError ecomError = products.Error;
            string message =
                $"Ошибка при запросе рекомендаций ECom - '{ecomError.Message}' ({ecomError.GetType().Name})";
            Log(message, true);
        }

        // The repository result is returned unchanged, success or failure, so callers see ECom
        // errors too.
        return products;
    }

    private void Log(string message, bool isError = false)
    {
        _logService.Log(Tag, message,
            logLevel: isError ? LogLevel.Error : LogLevel.Info,
            logType: LogType.ApiRequest,
            systemType: SystemType.RocketRetail);
    }

    /// <summary>
    /// The key comes from the algorithm; a null result marks it as not cacheable.
    /// </summary>
    private static string? GetCacheKey(IAlgorithm algorithm)
    {
        return algorithm.GetCacheKey();
    }
}
