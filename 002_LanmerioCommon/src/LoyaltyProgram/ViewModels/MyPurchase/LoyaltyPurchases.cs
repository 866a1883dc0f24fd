/*
 * Immutable result of a purchase-history query: the feed rows to show, the time to present as the
 * fetch time, and whether the data came from the fallback cache.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;

public class LoyaltyPurchases
{
    public IEnumerable<FeedItemViewModel> Items { get; }

    public DateTime FetchTime { get; }

    public bool FromCache { get; }

    public LoyaltyPurchases(IEnumerable<FeedItemViewModel> items, DateTime fetchTime, bool fromCache)
    {
        Items = items;
        FetchTime = fetchTime;
        FromCache = fromCache;
    }
}
