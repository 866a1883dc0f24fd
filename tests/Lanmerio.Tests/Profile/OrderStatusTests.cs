using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Profile.Orders.Dto;
using Lanmerio.Common.Profile.Orders.Enums;
using Lanmerio.Common.Profile.Orders.Extensions;
using Lanmerio.Common.Profile.Orders.Services;
using Xunit;
using static Lanmerio.Tests.Profile.Edges;

namespace Lanmerio.Tests.Profile;

/// <summary>
/// The order followed on the home screen is the newest one still under way; orders cancelled,
/// finished or not yet placed are not followed.
/// </summary>
public class OrderStatusTests
{
    private static OrdersService Orders(params (int Id, CustomerStatus Status)[] orders)
    {
        var list = new List<OrderDto>();
        foreach (var (id, status) in orders)
            list.Add(new OrderDto { Id = id, Number = $"N-{id}", CustomerStatus = status, Shop = new ShopDto { Name = "Магазин" }, Deliveries = new() });
        var (api, _) = Edge<IOrdersApi>.Create(("GetOrdersAsync", _ => new OrdersDto { Orders = list }));
        // The selected store is read only when an order is repeated or updated.
        return new OrdersService(SignedIn(), api, Executor(), ecomContext: null);
    }

    [Fact]
    public async Task The_first_order_under_way_is_followed_and_finished_ones_are_not()
    {
        var followed = await Orders((1, CustomerStatus.Canceled), (2, CustomerStatus.InForm), (3, CustomerStatus.OnWay),
            (4, CustomerStatus.ReadyToIssue)).GetLastOrderAsync();

        Assert.Equal(3, followed.Value.Id);
        Assert.Equal("В пути", followed.Value.Status.ConvertToString());

        var none = await Orders((5, CustomerStatus.Completed), (6, CustomerStatus.Delivered), (7, CustomerStatus.Canceled))
            .GetLastOrderAsync();

        Assert.IsType<UnknownError>(none.Error);
    }
}
