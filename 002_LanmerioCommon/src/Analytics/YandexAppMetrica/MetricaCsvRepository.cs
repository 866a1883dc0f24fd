/*
 * Queues CSV batches of analytics events for upload to AppMetrica and keeps unsent batches in the
 * cache so they outlast a restart. The constructor enqueues a restore of the cached unsent list
 * and of any partial CSV, and each restored or new batch becomes its own queued send step. A send
 * step adds its batch to the in-memory list, tries every unsent batch in order, drops those that
 * succeeded and saves the rest back to the cache. Uploads are capped by a request counter that
 * resets once more than a day has passed since its window began.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Common;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanmerio.Common.Analytics.YandexAppMetrica;

public class MetricaCsvRepository
{
    private const string POST_API_KEY = "<APPMETRICA_POST_API_KEY>";
    private const string METRICA_CSV_LIST_CACHE_KEY = nameof(METRICA_CSV_LIST_CACHE_KEY);
    private const string METRICA_NOT_FULL_CSV_CACHE_KEY = nameof(METRICA_NOT_FULL_CSV_CACHE_KEY);
    private const string METRICA_REQ_TIME_CACHE_KEY = nameof(METRICA_REQ_TIME_CACHE_KEY);

    private readonly IMetricaService _metricaService;
    private readonly ICache _cache;
    /// <summary>
    /// Every shown call that touches _csvList is enqueued here; the list has no lock of its own.
    /// </summary>
    private readonly TaskQueue _csvSendingTaskQueue = new();
    private readonly List<MetricaCsvModel> _csvList = [];

    public MetricaCsvRepository(ICache cache, IMetricaService metricaService)
    {
        _cache = cache;
        _metricaService = metricaService;

        _csvSendingTaskQueue
            .Enqueue(GetCsvListFromCache)
            .SafeFireAndForget();
    }

    /// <summary>
    /// Stores the partial CSV under its own key without queuing a send. It only becomes a batch
    /// during the restore the constructor runs.
    /// </summary>
    public void SaveNotFullCsv(string csvData)
    {
        _cache
            .Save(METRICA_NOT_FULL_CSV_CACHE_KEY, csvData)
            .SafeFireAndForget();

    }

    public void SaveCsvToPoolAndTryToSend(string csvData)
    {
        _csvSendingTaskQueue
            .Enqueue(() => SendCsvTask(csvData))
            .SafeFireAndForget();
    }

    private async Task GetCsvListFromCache()
    {
        var csvListFromCache = await _cache.TryGet<List<MetricaCsvModel>>(METRICA_CSV_LIST_CACHE_KEY);
        var csvList = csvListFromCache ?? [];

        var notFullCsv = await _cache.TryGet<string>(METRICA_NOT_FULL_CSV_CACHE_KEY) ?? string.Empty;
        if (notFullCsv.Length > 0)
        {
            csvList.Add(new()
            {
                IsSent = false,
                CsvData = notFullCsv
            });

            // Clearing the key right after the partial CSV becomes a batch stops a later start
            // from restoring it a second time.
            await _cache.Save(METRICA_NOT_FULL_CSV_CACHE_KEY, string.Empty);
        }
        
        if (csvList.Count > 0)
        {
            foreach (var metricaCsv in csvList)
            {
                // Each batch gets its own send step behind this one. SendCsvTask adds it back to
                // _csvList, and it is saved again only if it stays unsent.
                _csvSendingTaskQueue
                    .Enqueue(() => SendCsvTask(metricaCsv.CsvData))
                    .SafeFireAndForget();
            }
        }
    }

    private async Task SendCsvTask(string csvData)
    {
        _csvList.Add(new()
        {
            IsSent = false,
            CsvData = csvData
        });
        
        foreach (var csv in _csvList.Where(static csv => !csv.IsSent))
        {
            // A false result means the daily limit is reached or the upload failed; the batch stays
            // in the list for a later call.
            if (await SendCsv(csv.CsvData))
            {
                csv.IsSent = true;
            }
        }
        _csvList.RemoveAll(static x => x.IsSent);

        await _cache.Save(METRICA_CSV_LIST_CACHE_KEY, _csvList);
    }

    private async Task<bool> SendCsv(string csvData)
    {
        var newLimitData = new LimitDataModel()
        {
            FirstRequestTime = DateTime.UtcNow,
            RequestsCount = 0,
            RequestLimit = 5000
        };
        
        // When nothing is cached, a fresh window with a limit of 5000 is used, but it is only
        // saved after a success.
        var limitData = await _cache.TryGet<LimitDataModel>(METRICA_REQ_TIME_CACHE_KEY) ?? newLimitData;
        
        // For example, a window begun at 10:00 Monday is reset by a send at 10:01 Tuesday. A null
        // FirstRequestTime gives a null difference, so the comparison is false and no reset
        // happens.
        var difference = DateTime.UtcNow - limitData.FirstRequestTime;
        if (difference > TimeSpan.FromDays(1))
        {
            limitData = newLimitData;
            await _cache.Save(METRICA_REQ_TIME_CACHE_KEY, limitData);
        }

        // Once 5000 successes are counted in the window, every batch stays unsent until the window
        // resets.
        if (limitData.RequestsCount >= limitData.RequestLimit)
        {
            return false;
        }

        // SendCsv returns false when this call fails, so a failed batch stays unsent for a later
        // call; only successes count toward the limit.
        Result<string, DomainError> result = await _metricaService.TrackEvent(POST_API_KEY, csvData);

        if (result.IsSuccess)
        {
            limitData.RequestsCount += 1;
            await _cache.Save(METRICA_REQ_TIME_CACHE_KEY, limitData);
        }
        
        return result.IsSuccess;
    }
}
