/*
 * Feeds a stubbed list of expiring points through the expiration service and the data provider. It
 * then compares the flattened feed with an expected list of rows. Row turns each feed item into a
 * short string, so the whole order can be asserted at once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Services;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration.DataProviders;
using Lanmerio.Tests.Profile;
using Xunit;
using static Lanmerio.Tests.Profile.Edges;

namespace Lanmerio.Tests.Loyalty;

/// <summary>
/// Points that will expire are listed by month, then by day, soonest first, each entry named by
/// its kind of points.
/// </summary>
public class PointsExpirationTests
{
    /// <summary>
    /// Builds one response entry; the date text is parsed with DateTime.Parse under the current
    /// culture.
    /// </summary>
    private static LoyaltyExpirationPointsResponseDto Expiring(ExpirationPointType kind, decimal points, string when) =>
        new() { PointType = kind, Points = points, ExpirationDate = DateTime.Parse(when) };

    /// <summary>
    /// Month headers print as month.year, day headers as day.month and entries as their title; any
    /// other item prints ? so it fails the comparison.
    /// </summary>
    private static string Row(FeedItemViewModel item) => item switch
    {
        MonthAndYearItemViewModel month => month.OperationTime.ToString("MM.yyyy"),
        DateItemViewModel day => day.OperationTime.ToString("dd.MM"),
        PointsExpirationItemViewModel points => points.Title,
        _ => "?"
    };

    [Fact]
    public async Task Expiring_points_are_grouped_by_month_and_day_soonest_first()
    {
        // The entries arrive out of order, two of them on the same day, so that the sorting and
        // the grouping both show.
        var (api, _) = Edge<ILoyaltyProgramApi>.Create(("ExpirationPoints", _ => new[]
        {
            Expiring(ExpirationPointType.Points, 120.5m, "2026-12-01 00:00"),
            Expiring(ExpirationPointType.EPoints, 30m, "2026-11-20 00:00"),
            Expiring(ExpirationPointType.Points, 50m, "2026-11-05 10:00"),
            Expiring(ExpirationPointType.Stamps, 2m, "2026-11-05 18:00"),
        }.AsEnumerable()));
        var tokens = SignedIn();
        var expiring = new LoyaltyExpirationPointsDataProvider(new LoyaltyPointsExpirationService(tokens, api, Executor(tokens)));

        var rows = await expiring.GetHistoryAsync();

        // Expected order: the earliest month header, then its two days in order, with both
        // same-day entries under one day header, then the next month. Entry titles name the point
        // kind.
        Assert.Equal(new[] { "11.2026", "05.11", "Баллы", "Марки", "20.11", "Экспресс-баллы", "12.2026", "01.12", "Баллы" },
            rows.Value.Select(Row));
    }
}
