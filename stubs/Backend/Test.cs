// Stand-in for the app's servers: controls that only a test calls (the billing service's "paid",
// maintenance, VPN and update-required states, a look at the last PIN sent by SMS). The app never calls these.
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Profile.Orders.Enums;
using Microsoft.AspNetCore.Http;

namespace Lanmerio.Backend;

public static class Test
{
    public static void Map(RouteGroupBuilder test, State s)
    {
        test.MapPost("/orders/{orderId}/paid", (int orderId) =>
        {
            lock (s.Gate)
            {
                var order = s.Accounts.Values.SelectMany(a => a.Orders).FirstOrDefault(o => o.Id == orderId);
                if (order == null) return Wire.Json(new { error = 404, message = "order not found" }, 404);
                if (order.Status == (int)CustomerStatus.Canceled) return Wire.Json(new { error = 409, message = "order cancelled" }, 409);
                order.Paid = true;
                return Wire.Json(new { id = orderId, paid = true });
            }
        });

        // Maintenance status of the app config: 1 none, 2 warning, 3 delayed blocking, 4 instant blocking.
        test.MapPost("/maintenance/{status}", (int status) =>
        {
            lock (s.Gate) s.Seed.AppConfig.MaintenanceStatus = (MaintenanceType)status;
            return Wire.Json(new { maintenance_status = status });
        });

        // As if the device were behind a VPN: app-config answers 403.
        test.MapPost("/vpn/{on}", (bool on) =>
        {
            lock (s.Gate) s.VpnSeen = on;
            return Wire.Json(new { vpn = on });
        });

        // The app's version is refused: initialize and app-config answer "update_required".
        test.MapPost("/update-required/{on}", (bool on) =>
        {
            lock (s.Gate) s.UpdateRequired = on;
            return Wire.Json(new { update_required = on });
        });

        test.MapGet("/pin/{phone}", (string phone) =>
        {
            lock (s.Gate)
                return s.Pins.TryGetValue(State.Digits(phone), out var pin) ? Wire.Json(new { phone = State.Digits(phone), pin }) : Wire.Json(new { error = 404, message = "no PIN sent" }, 404);
        });
    }
}
