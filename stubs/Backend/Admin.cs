// Stand-in for the app's admin-tool server (device key, app config, promotions, onboardings,
// prompts) and its content server (stamps section and informers).
using Lanmerio.Common.AdminTool.DTO;
using Microsoft.AspNetCore.Http;

namespace Lanmerio.Backend;

public static class Admin
{
    /// <summary>The device key the admin tool issued, sent back as "Token key" in Authorization.</summary>
    public static bool KnownKey(State s, HttpRequest request)
    {
        var value = Wire.Header(request, "Authorization") ?? "";
        if (value.StartsWith("Token ", StringComparison.OrdinalIgnoreCase)) value = value.Substring(6);
        lock (s.Gate) return s.UdidKeys.Contains(value.Trim());
    }

    private static IResult UpdateRequired() =>
        Wire.Json(new AppConfigDto { Errors = new() { new AppConfigErrorDto { Code = "update_required", Message = "Обновите приложение до последней версии" } } }, 426);

    public static IResult Unauthorized() => Wire.Json(new { errors = new[] { new { code = "unauthorized", message = "unknown device key" } } }, 401);

    private static UdidDto NewKey(State s, UdidPayload payload)
    {
        var key = "udk-" + Guid.NewGuid().ToString("N");
        lock (s.Gate) s.UdidKeys.Add(key);
        return new UdidDto { Key = key };
    }

    public static void Map(RouteGroupBuilder api, RouteGroupBuilder content, State s)
    {
        api.MapPost("/udid", async (HttpRequest r) =>
        {
            var payload = await Wire.Read<UdidPayload>(r);
            if (string.IsNullOrEmpty(payload?.Udid)) return Wire.Json(new { errors = new[] { new { code = "udid_required", message = "udid required" } } }, 400);
            return Wire.Json(NewKey(s, payload));
        });

        api.MapPost("/initialize", async (HttpRequest r) =>
        {
            var payload = await Wire.Read<UdidPayload>(r);
            if (string.IsNullOrEmpty(payload?.Udid)) return Wire.Json(new { errors = new[] { new { code = "udid_required", message = "udid required" } } }, 400);
            if (s.UpdateRequired) return UpdateRequired();
            lock (s.Gate)
            {
                return Wire.Json(new InitializationDto
                {
                    Udid = NewKey(s, payload),
                    AppConfig = s.Seed.AppConfig,
                    ExtraPromotions = s.Seed.ExtraPromotions
                });
            }
        });

        api.MapGet("/app-config", (HttpRequest r) =>
        {
            if (!KnownKey(s, r)) return Unauthorized();
            if (s.VpnSeen) return Wire.Json(new { errors = new[] { new { code = "vpn", message = "Отключите VPN" } } }, 403);
            if (s.UpdateRequired) return UpdateRequired();
            lock (s.Gate) return Wire.Json(s.Seed.AppConfig);
        });

        api.MapGet("/promotions", (HttpRequest r) =>
        {
            if (!KnownKey(s, r)) return Unauthorized();
            lock (s.Gate) return Wire.Json(s.Seed.Promotions);
        });

        api.MapGet("/extra-promotions", (HttpRequest r) =>
        {
            if (!KnownKey(s, r)) return Unauthorized();
            lock (s.Gate) return Wire.Json(s.Seed.ExtraPromotions);
        });

        api.MapGet("/onboardings", (HttpRequest r) =>
        {
            if (!KnownKey(s, r)) return Unauthorized();
            lock (s.Gate) return Wire.Json(s.Seed.Onboardings);
        });

        api.MapGet("/prompts", (HttpRequest r) =>
        {
            if (!KnownKey(s, r)) return Unauthorized();
            lock (s.Gate) return Wire.Json(s.Seed.Prompts);
        });

        content.MapGet("/section-visible", () => { lock (s.Gate) return Wire.Json(s.Seed.SectionVisible); });
        content.MapGet("/informers", () => { lock (s.Gate) return Wire.Json(s.Seed.Informers); });
    }
}
