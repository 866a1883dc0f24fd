/*
 * Builds the loyalty purchase feed by fetching history from the service, or from the persisted
 * cache when that call fails. It groups transactions by day with header entries, keeps the rows in
 * memory, and filters them by operation type and by whether stamps are shown. GetHistoryAsync is
 * the entry point. The first call fills _cachedData and _localPurchasesCache through
 * GetApiOrCachedHistory, and later calls are answered from memory until Dispose clears the feed
 * list. FilterStampsExtension then drops stamp rows and any day headers left with no rows under
 * them.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cache;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;
using Lanmerio.Common.LoyaltyProgram.Services;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;

public class LoyaltyPurchasesRepository(
    ILoyaltyProgramPurchasesHistoryService purchasesHistoryService,
    ICache cache,
    ILoyaltyManager loyaltyManager) : ILoyaltyPurchasesRepository, IDisposable
{
    /// <summary>
    /// Key under which the day-grouped history, headers included, is persisted, and whose creation
    /// time is reported as the fetch time.
    /// </summary>
    private const string CachedPurchaseHistoryKey = "CachedPurchaseHistory";

    private readonly ILoyaltyProgramPurchasesHistoryService _purchasesHistoryService = purchasesHistoryService;
    private readonly ILoyaltyManager _loyaltyManager = loyaltyManager;

    private readonly ICache _cache = cache;
    /// <summary>
    /// In-memory feed rows; while non-empty, GetHistoryAsync serves every call from memory without
    /// calling the service.
    /// </summary>
    private readonly List<FeedItemViewModel> _localPurchasesCache = [];
    private IEnumerable<LoyaltyProgramPurchase>? _cachedData;
    /// <summary>
    /// Set by each service call and reported as FromCache, so memory-served results repeat the
    /// outcome of the last fetch.
    /// </summary>
    private bool _isConnectionLost = false;

    /// <summary>
    /// When the in-memory feed is empty, loads history first and only fails if both the service and
    /// the persisted cache yield nothing; filtering by type and stamps is applied on every call.
    /// </summary>
    public async Task<Result<LoyaltyPurchases, DomainError>> GetHistoryAsync(QualifiedLoyaltyOperationType[] operationTypes, bool includeStamps, CancellationToken cancellationToken)
    {
        if (_localPurchasesCache.Count > 0)
        {
            var filteredHistoryFromCache = GetFilteredHistoryFromCache(operationTypes, cancellationToken).FilterStamps(includeStamps);
            return Result.Success<LoyaltyPurchases, DomainError>(new LoyaltyPurchases(filteredHistoryFromCache, await GetCachedDateOfLastComarchResponse(), _isConnectionLost));
        }

        var historyFromApiOrCache = await GetApiOrCachedHistory();

        if (historyFromApiOrCache.IsFailure)
        {
            return Result.Failure<LoyaltyPurchases, DomainError>(historyFromApiOrCache.Error);
        }

        var filteredHistory = GetFilteredHistoryFromCache(operationTypes, cancellationToken).FilterStamps(includeStamps);

        return Result.Success<LoyaltyPurchases, DomainError>(new LoyaltyPurchases(filteredHistory, await GetCachedDateOfLastComarchResponse(), _isConnectionLost));
    }

    /// <summary>
    /// Drops Undefined operations, sorts by calendar day newest first, and inserts a header entry
    /// before the first transaction of each day. For two purchases on one day and one on the
    /// previous day, the list becomes header, purchase, purchase, header, purchase.
    /// </summary>
    private async Task InitializeHistoryCache(IEnumerable<LoyaltyProgramPurchase> purchaseHistory, CancellationToken cancellationToken)
    {
        var transactionsByDate = purchaseHistory.Where(purchaseItem => purchaseItem.OperationType != LoyaltyPurchaseOperationTypeDto.Undefined).OrderByDescending(p => p.OperationTime.Date);
        // Starts at the default DateTime, so the first transaction practically always gets a
        // header.
        var lastDayInHistory = new DateTime();
        var temporaryPurchaseHistory = new List<LoyaltyProgramPurchase>();
        foreach (var transaction in transactionsByDate)
        {
            if (lastDayInHistory != transaction.OperationTime.Date)
            {
                // The header copies the day's first transaction and adds the trailing true flag,
                // so it also carries that transaction's delayed points.
                temporaryPurchaseHistory.Add(new LoyaltyProgramPurchase(transaction.TransactionId, transaction.TransactionNumber, transaction.OperationType, transaction.OperationTime, transaction.Total, transaction.Points, transaction.EPoints, transaction.Stamps, transaction.Source, transaction.StoreExternalId, transaction.DelayedPoints, transaction.DelayedPointsBookDate, transaction.DelayedPointsIndex, transaction.Comments, true));
                lastDayInHistory = transaction.OperationTime.Date;
            }

            temporaryPurchaseHistory.Add(transaction);
        }

        // The persisted list already includes headers, so the fallback path can rebuild day rows
        // from it without regrouping.
        await SavePurchaseHistory(temporaryPurchaseHistory);

        _cachedData = temporaryPurchaseHistory;

        _localPurchasesCache.AddRange(_cachedData.Select(item => ConvertToFeedItem(item)).ToList());
    }

    /// <summary>
    /// All and DelayedPoints, when passed alone, are built from _cachedData as new view models. Any
    /// other set of types is picked from the existing rows in _localPurchasesCache, so FilterStamps
    /// then changes those shared instances.
    /// </summary>
    private IEnumerable<FeedItemViewModel> GetFilteredHistoryFromCache(QualifiedLoyaltyOperationType[] operationTypes, CancellationToken cancellationToken)
    {
        if (operationTypes.Count() == 1 && operationTypes.First() == QualifiedLoyaltyOperationType.All)
        {
            return _cachedData.Select(ConvertToFeedItem).ToList();
        }

        if (operationTypes.Count() == 1 && operationTypes.First() == QualifiedLoyaltyOperationType.DelayedPoints)
        {
            // Keeps entries with nonzero delayed points, headers included, ordered by their
            // position in the delayed-points list. A header and its transaction share an index, so
            // the stable sort keeps the header first.
            return _cachedData.Where(p => p.DelayedPoints != 0).OrderBy(p => p.DelayedPointsIndex).Select(ConvertToDelayedPointsFeedItem).ToList();
        }

        var filteredHistory = new List<FeedItemViewModel>();
        var actualPurchases = _localPurchasesCache.OfType<PurchaseItemViewModel>()
                             .Where(purchaseItem => operationTypes.Contains(purchaseItem.OperationType)).ToList();

        DateTime lastDayInHistory = new DateTime();
        foreach (var purchaseItem in actualPurchases)
        {
            DateTime purchaseItemDate = purchaseItem.OperationTime.Date;
            if (lastDayInHistory != purchaseItemDate.Date)
            {
                // Depends on every day in the in-memory feed having a header row, which
                // InitializeHistoryCache provides.
                filteredHistory.Add(_localPurchasesCache.OfType<DateItemViewModel>().First(dateHeaderItem => dateHeaderItem.OperationTime.Date == purchaseItemDate));
                lastDayInHistory = purchaseItemDate.Date;
            }

            filteredHistory.Add(purchaseItem);
        }

        return filteredHistory;
    }

    private async Task<Result<IEnumerable<LoyaltyProgramPurchase>, DomainError>> GetApiOrCachedHistory()
    {
        var purchaseHistoryResult = await _purchasesHistoryService.GetHistoryAsync();

        _isConnectionLost = purchaseHistoryResult.IsFailure;

        if (purchaseHistoryResult.IsFailure)
        {
            // On service failure, falls back to the last persisted history; that data is not
            // enriched with delayed points or regrouped.
            _cachedData = await _cache.TryGet<List<LoyaltyProgramPurchase>>(CachedPurchaseHistoryKey);
            if (_cachedData == null)
            {
                // Returns the original service error when nothing is persisted either.
                return purchaseHistoryResult;
            }

            _localPurchasesCache.AddRange(_cachedData.Select(ConvertToFeedItem));
            return Result.Success<IEnumerable<LoyaltyProgramPurchase>, DomainError>(_cachedData);
        }

        var historyResult = purchaseHistoryResult.Value;
        // Delayed points are optional: if this call fails, the history is still cached, just
        // without them.
        Result<DelayedPointsEntity, DomainError> delayedPointsResult = await _loyaltyManager.GetDelayedPoints(15);
        if (delayedPointsResult.IsSuccess)
        {
            historyResult = historyResult.Select(p =>
            {
                var delayedPoints = delayedPointsResult.Value.DelayedPoints.FirstOrDefault(dp => dp.TransactionId == p.TransactionId);
                if (delayedPoints != null)
                {
                    // The index is the entry's position in the delayed-points list and later sets
                    // the delayed-points ordering.
                    p.SetDelayedPoints(delayedPoints.Points, delayedPoints.BookDate, delayedPointsResult.Value.DelayedPoints.IndexOf(delayedPoints));
                }

                return p;
            }).ToList();
        }

        await InitializeHistoryCache(historyResult, CancellationToken.None);

        return Result.Success<IEnumerable<LoyaltyProgramPurchase>, DomainError>(_cachedData);
    }

    /// <summary>
    /// Only the feed rows are cleared, which makes the next GetHistoryAsync reload from the
    /// service.
    /// </summary>
    public void Dispose()
    {
        _localPurchasesCache.Clear();
    }

    private static FeedItemViewModel ConvertToFeedItem(LoyaltyProgramPurchase item)
    {
        if (item.IsOperationTimeOnly)
        {
            return new DateItemViewModel(item.OperationTime);
        }

        return new PurchaseItemViewModel(item);
    }

    /// <summary>
    /// Headers in the delayed-points view are dated by the book date instead of the operation time.
    /// </summary>
    private static FeedItemViewModel ConvertToDelayedPointsFeedItem(LoyaltyProgramPurchase item)
    {
        if (item.IsOperationTimeOnly)
        {
            return new DateItemViewModel(item.DelayedPointsBookDate);
        }

        return new PurchaseItemViewModel(item);
    }

    private Task SavePurchaseHistory(List<LoyaltyProgramPurchase> data)
        => _cache.Save(CachedPurchaseHistoryKey, data);

    private async Task<DateTime> GetCachedDateOfLastComarchResponse()
    {
        var createdAt = await _cache.GetCreatedAt(CachedPurchaseHistoryKey);

        // Converts the cache entry's timestamp to local time; MinValue signals that nothing was
        // ever persisted.
        return createdAt?.LocalDateTime ?? DateTime.MinValue;
    }
}

internal static class FilterStampsExtension
{
    internal static IEnumerable<FeedItemViewModel> FilterStamps(
        this IEnumerable<FeedItemViewModel> models,
        bool showStamps)
    {
        // With showStamps false, purchases of the five stamp operation types are removed; rows
        // that are not purchases always pass.
        var filteredModels = models.Where(v => v is not PurchaseItemViewModel purchaseModel || (showStamps
                                               || (purchaseModel.OperationType != QualifiedLoyaltyOperationType.StampsExpired
                                                   && purchaseModel.OperationType != QualifiedLoyaltyOperationType.StampsCorrecred
                                                   && purchaseModel.OperationType != QualifiedLoyaltyOperationType.StampsRecieved
                                                   && purchaseModel.OperationType != QualifiedLoyaltyOperationType.StampsGivenAway
                                                   && purchaseModel.OperationType != QualifiedLoyaltyOperationType.GameStamps)))
                                  .Select(vm =>
                                  {
                                      if (vm is PurchaseItemViewModel purchaseModel)
                                      {
                                          // Runs on every kept purchase, so an earlier call's
                                          // setting on shared instances is overwritten.
                                          purchaseModel.ShouldDisplayStamps = showStamps;
                                      }

                                      return vm;

                                  }).ToList();

        var count = filteredModels.Count();

        // Removes a header when the next row is also a header or when it is last, meaning its day
        // lost all rows. For example, header, stamp row, header, purchase becomes header,
        // purchase.
        return Enumerable.Range(0, count)
                         .Where(i => filteredModels[i] is not DateItemViewModel || i < count - 1 && filteredModels[i + 1] is not DateItemViewModel)
                         .Select(i => filteredModels[i]);
    }
}
