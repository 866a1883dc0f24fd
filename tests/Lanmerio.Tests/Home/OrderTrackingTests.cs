/*
 * Checks that reporting orders to the recommendations analytics makes one tracking call per order,
 * carrying the order's number and the products of all its deliveries. The service edges are fakes
 * that record each call, and the test reads those calls back.
 */
using System.Linq;
using Lanmerio.Common.Analytics.RocketRetail;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Recommendations;
using Lanmerio.Tests.Profile;
using Xunit;

namespace Lanmerio.Tests.Home;

/// <summary>
/// The recommendations server's order event after a checkout: the products each order holds.
/// </summary>
public class OrderTrackingTests
{
    /// <summary>
    /// Builds an order in merchant 1 with one delivery per code array; each product costs 100 with
    /// quantity 1.
    /// </summary>
    private static OrderDetailsDto Order(string number, params long[][] deliveries) => new()
    {
        Order = new OrderDetailsDto.OrderInfoDto { Number = number },
        Shop = new ShopDto { MerchantId = 1 },
        Deliveries = deliveries.Select(codes => new OrderDetailsDto.DeliveryDto
        {
            Products = codes.Select(c => new ProductShort { LanmerioCode = c, Price = 100, Qty = 1 }).ToArray()
        }).ToArray()
    };

    [Fact]
    public void Every_delivery_of_every_order_is_reported()
    {
        var (tracking, edge) = Edge<ITrackingService>.Create();
        var analytics = new RocketRetailAnalytics(tracking, Edge<IProductPostService>.Create().Api);

        // A-1 has two deliveries, {1} and {2, 3}; A-2 has one, {4}.
        analytics.Order(new[] { Order("A-1", new long[] { 1 }, new long[] { 2, 3 }), Order("A-2", new long[] { 4 }) });

        Assert.Equal(new[] { "A-1", "A-2" }, edge.Calls.Select(c => (string)c.Args[2]));
        // The two deliveries of A-1 are joined in order into 1, 2, 3 within its single call.
        Assert.Equal(new long[] { 1, 2, 3 }, ((ProductShort[])edge.Calls[0].Args[0]).Select(p => p.LanmerioCode));
        Assert.Equal(new long[] { 4 }, ((ProductShort[])edge.Calls[1].Args[0]).Select(p => p.LanmerioCode));
    }
}
