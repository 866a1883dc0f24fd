/*
 * Holds the latest cashback balance and its display text, with a stream of notifications for
 * balance updates.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Lanmerio.Common.Cashback.Models;

namespace Lanmerio.Common.Cashback.Cache;

public interface ICashbackCacheService
{
    string CashbackBalanceText { get; }

    IObservable<Unit> OnBalanceUpdated { get; }

    decimal? CashbackBalance { get; }

    Task UpdateAsync(CashbackBalance? balance);

    Task UpdateOrCacheAsync();

    Task ClearCashAsync();
}
