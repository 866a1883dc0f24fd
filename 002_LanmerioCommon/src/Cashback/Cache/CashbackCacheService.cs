/*
 * Keeps the current cashback balance in memory, persists it in ICache under BalanceCacheKey and
 * signals each change through a debounced observable. Callers can push a balance directly with
 * UpdateAsync, or call UpdateOrCacheAsync, which first restores the cached copy and then asks
 * ICashbackManager for a fresh one. The constructor subscribes to logout, so clearing runs without
 * any caller. The balance text, CashbackBalance and _cashbackBalance are shared state that every
 * path rewrites before it signals.
 */
using System;
using System.Threading.Tasks;
using System.Globalization;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Cashback.Models;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Platforms.Resources;
using Newtonsoft.Json;

namespace Lanmerio.Common.Cashback.Cache;

public class CashbackCacheService : ICashbackCacheService
{
    public const string BalanceCacheKey = "CASHBACK_BALANCE_CACHE_KEY";
    private readonly ICashbackManager _cashbackManager;
    private readonly IUserContext _userContext;
    private readonly ICache _cache;

    /// <summary>
    /// Raw change signal; subscribers only see it through the debounced OnBalanceUpdated, so a
    /// burst of updates (restore followed by fetch) reaches them as fewer notifications.
    /// </summary>
    private readonly Subject<Unit> _onBalanceUpdated = new();

    /// <summary>
    /// A private clone of the invariant number format, so the balance text does not depend on the
    /// device culture.
    /// </summary>
    private readonly NumberFormatInfo _numberFormatInfo =
        (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();

    private CashbackBalance? _cashbackBalance;
    public string CashbackBalanceText { get; private set; } = "Кешбэк";

    public CashbackCacheService(ICashbackManager cashbackManager,
        IUserContext userContext,
        ICache cache)
    {
        _cashbackManager = cashbackManager;
        _userContext = userContext;
        _cache = cache;
        _userContext.AfterLoggedOut += AfterLoggedOut;
    }

    public IObservable<Unit> OnBalanceUpdated => _onBalanceUpdated.Debounce(300);

    public decimal? CashbackBalance { get; private set; }

    /// <summary>
    /// A null balance is ignored and leaves the state, the cache and subscribers untouched.
    /// </summary>
    public async Task UpdateAsync(CashbackBalance? balance)
    {
        if (balance is null)
        {
            return;
        }

        _cashbackBalance = balance;
        // When the amount does not parse, TryParse yields 0, so CashbackBalance becomes 0 and the
        // text falls back to the default label.
        var isBalanceParsed = decimal.TryParse(_cashbackBalance.Amount, NumberStyles.Float,
            CultureInfo.InvariantCulture,
            out var amount);

        // The amount is rounded up to whole rubles, e.g. "12.30" gives 13 and the text "13 ₽". A
        // zero balance shows the label instead.
        CashbackBalanceText = isBalanceParsed && amount != decimal.Zero
            ? $"{((int)Math.Ceiling(amount)).ToString(_numberFormatInfo)} ₽"
            : "Кешбэк";

        CashbackBalance = amount;
        // Saves before signalling, so a subscriber that reads the cache sees the new value.
        await _cache.Save(BalanceCacheKey, _cashbackBalance);
        _onBalanceUpdated.OnNext(Unit.Default);
    }

    public async Task UpdateOrCacheAsync()
    {
        // Restoring first lets the cached value be shown while the network request is still
        // running.
        await RestoreCashbackStateIfNeeded();
        await UpdateOrNothingAsync();
    }

    public async Task ClearCashAsync()
    {
        await _cache.Remove(BalanceCacheKey);
        _cashbackBalance = null;
        // After clearing, the label comes from AppStrings.LoyaltyTabName rather than the literal
        // used on update.
        CashbackBalanceText = AppStrings.LoyaltyTabName;
        CashbackBalance = null;
        _onBalanceUpdated.OnNext(Unit.Default);
    }

    private async Task UpdateOrNothingAsync()
    {
        // The lifted comparison is true when the balance is null or non-zero. A known balance of
        // exactly 0 therefore skips the request, as does a user who is not authorized.
        if (_userContext.Authorized && CashbackBalance != default(decimal))
        {
            var result = await _cashbackManager.GetAwailableBalanceAsync();
            // On failure the restored or previous state stays as it is.
            if (result.IsSuccess)
            {
                _cashbackBalance = result.Value;
                var isBalanceParsed = decimal.TryParse(_cashbackBalance.Amount, NumberStyles.Float,
                    CultureInfo.InvariantCulture,
                    out var amount);

                CashbackBalanceText = isBalanceParsed && amount != decimal.Zero
                    ? $"{((int)Math.Ceiling(amount)).ToString(_numberFormatInfo)} ₽"
                    : "Кешбэк";

                CashbackBalance = amount;
                await _cache.Save(BalanceCacheKey, _cashbackBalance);
                _onBalanceUpdated.OnNext(Unit.Default);
            }
        }
    }

    private async Task RestoreCashbackStateIfNeeded()
    {
        var restoredBalance = await _cache.TryGet<CashbackBalance>(BalanceCacheKey);
        if (restoredBalance is not null)
        {
            _cashbackBalance = restoredBalance;
            // The text is not recomputed here. It keeps whatever value it had until a later update
            // sets it.
            _onBalanceUpdated.OnNext(Unit.Default);
            decimal.TryParse(_cashbackBalance.Amount, NumberStyles.Float, CultureInfo.InvariantCulture, out var amount);
            CashbackBalance = amount;
        }
    }

    /// <summary>
    /// Runs on the logout event, so cached data from one user is removed before another signs in.
    /// </summary>
    private Task AfterLoggedOut() => ClearCashAsync();
}
