// Stand-in for the app's analytics, tracking and push-contact servers (they accept and drop what
// is sent) and for its recommendations server (it recommends products of the catalogue).
using Lanmerio.Common.Analytics.Loymax.DTO.Response;
using Lanmerio.Common.Recommendations.API.DTO;
using Microsoft.AspNetCore.Http;

namespace Lanmerio.Backend;

public static class Tracking
{
    private static IResult Drop() => Wire.Json(new { success = true });

    public static void Map(WebApplication app, State s)
    {
        // Digenetica, AppMetrica import, Loymax contacts and push events, price-checker events.
        app.MapPost("/api/event_log", Drop);
        app.MapPost("/event", Drop);
        app.MapPost("/logs/v1/import/events.csv", () => Results.Text("OK", "text/plain"));
        app.MapPost("/token", () => Wire.Json(new LoymaxTokenResponseDto { Data = new Data { Type = "token", Id = Guid.NewGuid().ToString("N") }, Errors = new() }));
        app.MapPost("/bulk/contacts", Drop);
        app.MapPost("/communication/push/events", Drop);
        app.MapPost("/lk/events", () => Wire.Json(new List<object>()));
        app.MapPost("/lk/events/", () => Wire.Json(new List<object>()));
        app.MapPut("/installations/{id}", Drop);

        // Recommendation tracking and product posts.
        app.MapPost("/api/1.0/event/{**rest}", Drop);
        app.MapPost("/api/1.0/partner/{**rest}", Drop);

        // Recommendations: the catalogue's products, those asked about (productIds) left out.
        app.MapGet("/api/2.0/recommendation/{**rest}", (HttpRequest r) =>
        {
            var asked = (Wire.Query(r, "productIds") ?? "").Split(',');
            lock (s.Gate)
            {
                return Wire.Json(s.Seed.Products.Where(p => p.GimaId != null && !asked.Contains(p.GimaId)).Take(10)
                    .Select(p => new RecommendationResponse.Item { GimaId = p.GimaId }).ToArray());
            }
        });
    }
}
