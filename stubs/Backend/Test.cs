// Stand-in for the app's servers: controls that only a test calls (the billing service's "paid",
// maintenance, VPN, update-required, soft-update and game states, account states, a look at the last PIN
// sent by SMS). The app never calls these.
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AdminTool.Models;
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

        // A newer app version in the app config: the soft update banner and its popup.
        test.MapPost("/app-version/{version}", (string version) =>
        {
            lock (s.Gate) s.Seed.AppConfig.AppVersion = new AppVersion { New = version, IsPopupAutoFirstShown = true };
            return Wire.Json(new { app_version = version });
        });

        // The New Year game on (running from yesterday for a month, with its page, banner and Santa pop-up) or off.
        test.MapPost("/game/{on}", (bool on) =>
        {
            lock (s.Gate)
            {
                var config = s.Seed.AppConfig;
                config.GameEnabled = config.GameBannerEnabled = on;
                config.GameBeginsOn = DateTime.UtcNow.Date.AddDays(-1);
                config.GameEndsOn = DateTime.UtcNow.Date.AddDays(30);
                config.GameBannerImageUrl = "https://img.example.org/game-banner.png";
                config.GameAnimations = new List<GameAnimation> { new() { AnimationUrl = "https://img.example.org/santa.json", CloseButtonEnabled = true, CloseButtonImageUrl = "https://img.example.org/close.png" } };
            }
            return Wire.Json(new { game_enabled = on });
        });

        // States of the account of a phone (a phone not known yet gets a new, empty account):
        // blocked (sign-in answers 305), mail-required (user_status "mail_req"), phone-confirmed
        // (phone_confirmation) and card-fraud (the loyalty card is closed by fraud).
        test.MapPost("/accounts/{phone}/{state}/{on}", (string phone, string state, bool on) =>
        {
            lock (s.Gate)
            {
                var account = s.AccountFor(State.Digits(phone));
                switch (state)
                {
                    case "blocked": account.Blocked = on; break;
                    case "mail-required": account.Profile.UserStatus = on ? "mail_req" : "active"; break;
                    case "phone-confirmed": account.Profile.PhoneConfirmation = on; break;
                    case "card-fraud": account.CardFraud = on; break;
                    default: return Wire.Json(new { error = 404, message = "unknown state " + state }, 404);
                }
                return Wire.Json(new { phone = account.Phone, state, on });
            }
        });

        test.MapGet("/pin/{phone}", (string phone) =>
        {
            lock (s.Gate)
                return s.Pins.TryGetValue(State.Digits(phone), out var pin) ? Wire.Json(new { phone = State.Digits(phone), pin }) : Wire.Json(new { error = 404, message = "no PIN sent" }, 404);
        });
    }
}
