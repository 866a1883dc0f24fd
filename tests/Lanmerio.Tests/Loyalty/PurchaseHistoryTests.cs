/*
 * Builds a real LoyaltyPurchasesRepository over the purchase history service and a LoyaltyManager,
 * with only the loyalty API stubbed. It reads the feed with several type filters and with stamp
 * rows on or off. One MemoryCache is shared by the first repository's calls, so later filters are
 * answered from the feed kept after the first load. A second repository with its own cache checks
 * a first load that is already filtered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.Services;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Tests.Profile;
using Xunit;
using static Lanmerio.Tests.Profile.Edges;

namespace Lanmerio.Tests.Loyalty;

/// <summary>
/// The purchase history feed: operations grouped under one header per day, newest day first,
/// filtered by kind from the kept feed, and stamp rows hidden without leaving empty days.
/// </summary>
public class PurchaseHistoryTests
{
    /// <summary>
    /// Each operation carries a single stamps balance entry. Only operations 2 and 5 are given a
    /// non-zero value, and both of them are PointsIncome.
    /// </summary>
    private static LoyaltyProgramPurchaseDto Operation(long id, LoyaltyPurchaseOperationTypeDto type, string when, decimal stamps = 0) => new()
    {
        TransactionId = id,
        OperationType = type,
        DateOperation = DateTime.Parse(when),
        Total = 500,
        Source = "S",
        PointsBalances = new List<PointsBalanceDto> { new() { PointType = ExpirationPointType.Stamps, Points = stamps } }
    };

    /// <summary>
    /// Day headers print as day.month and operations as their id; ? marks any other item.
    /// </summary>
    private static string Row(FeedItemViewModel item) => item switch
    {
        DateItemViewModel day => day.OperationTime.ToString("dd.MM"),
        PurchaseItemViewModel operation => operation.TransactionId,
        _ => "?"
    };

    [Fact]
    public async Task Operations_are_grouped_by_day_and_filtered_without_empty_days()
    {
        var (api, edge) = Edge<ILoyaltyProgramApi>.Create(
            ("Purchases", _ => new[]
            {
                Operation(1, LoyaltyPurchaseOperationTypeDto.Purchase, "2026-12-01 10:00"),
                Operation(2, LoyaltyPurchaseOperationTypeDto.PointsIncome, "2026-12-03 09:00", stamps: 3),
                Operation(3, LoyaltyPurchaseOperationTypeDto.Purchase, "2026-12-02 18:00"),
                Operation(4, LoyaltyPurchaseOperationTypeDto.Undefined, "2026-12-02 19:00"),
                Operation(5, LoyaltyPurchaseOperationTypeDto.PointsIncome, "2026-12-01 12:00", stamps: 2),
            }.AsEnumerable()),
            ("DelayedPoints", _ => new LoyaltyDelayedPointsDTO()));
        var tokens = SignedIn();
        var executor = Executor(tokens);
        var cache = new MemoryCache();
        // The admin config is not read on this path.
        var loyalty = new LoyaltyManager(new LoyaltyProgramBalanceService(tokens, api, executor),
            new LoyaltySocialStatusService(tokens, api, executor), adminContext: null, new UserContext(cache), cache,
            new LoyaltyPointsExpirationService(tokens, api, executor));
        // The repository and the loyalty manager get the same cache, so a feed kept there is found
        // by later calls.
        var history = new LoyaltyPurchasesRepository(new LoyaltyProgramPurchasesHistoryService(tokens, api, executor), cache, loyalty);

        // The second argument set to true keeps stamp rows in the feed.
        var all = await history.GetHistoryAsync(new[] { QualifiedLoyaltyOperationType.All }, true, CancellationToken.None);
        // The newest day comes first, and within a day operations keep the API's order, so 1 comes
        // before 5. Operation 4, which is Undefined, is left out even under All.
        Assert.Equal(new[] { "03.12", "2", "02.12", "3", "01.12", "1", "5" }, all.Value.Items.Select(Row));
        // This first load came from the API, not from the cache.
        Assert.False(all.Value.FromCache);

        var withoutStamps = await history.GetHistoryAsync(new[] { QualifiedLoyaltyOperationType.All }, false, CancellationToken.None);
        // With stamps hidden, 2 and 5 drop out, and the day that held only operation 2 disappears
        // entirely.
        Assert.Equal(new[] { "02.12", "3", "01.12", "1" }, withoutStamps.Value.Items.Select(Row));

        var stampsOnly = await history.GetHistoryAsync(new[] { QualifiedLoyaltyOperationType.StampsRecieved }, true, CancellationToken.None);
        // The stamps filter keeps 2 and 5 under their own days; the day that holds only 3 and 4
        // gets no header.
        Assert.Equal(new[] { "03.12", "2", "01.12", "5" }, stampsOnly.Value.Items.Select(Row));

        // The kept feed answers the filters: the history was asked for once.
        Assert.Single(edge.Calls, c => c.Method == "Purchases");

        // A feed asked for one kind at its first load answers with that kind only.
        var fresh = new LoyaltyPurchasesRepository(new LoyaltyProgramPurchasesHistoryService(tokens, api, executor), new MemoryCache(), loyalty);
        // A fresh cache with the same filter gives the same rows as filtering the kept feed.
        var stampsFirst = await fresh.GetHistoryAsync(new[] { QualifiedLoyaltyOperationType.StampsRecieved }, true, CancellationToken.None);
        Assert.Equal(new[] { "03.12", "2", "01.12", "5" }, stampsFirst.Value.Items.Select(Row));
    }
}
