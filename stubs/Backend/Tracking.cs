// Stand-in for the app's analytics, tracking and push-contact servers (they accept and drop what
// is sent) and for its recommendations server (it recommends products of the catalogue, by what
// each request names).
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

        // Recommendations: the catalogue's products, those asked about (productIds) left out; alternatives
        // from the asked products' categories, related ones from others; those of a category (categoryIds,
        // or categoryPaths of names, the last one the category's) from that category.
        app.MapGet("/api/2.0/recommendation/{**rest}", (HttpRequest r, string rest) =>
        {
            var asked = (Wire.Query(r, "productIds") ?? "").Split(',');
            var categories = (Wire.Query(r, "categoryIds") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Concat(r.Query["categoryPaths"].SelectMany(x => x.Split('&', StringSplitOptions.RemoveEmptyEntries)).Select(x => x.Split('/').Last())).ToList();
            lock (s.Gate)
            {
                var nodes = Catalog.Flatten(s.Seed.Categories).Where(c => categories.Contains(c.Id.ToString()) || categories.Contains(c.Code) || categories.Contains(c.Name)).ToList();
                var askedCodes = s.Seed.Products.Where(p => asked.Contains(p.GimaId)).SelectMany(p => p.CategoryCodes ?? new()).Select(c => c.Code).ToHashSet();
                var items = s.Seed.Products.Where(p => p.GimaId != null && !asked.Contains(p.GimaId));
                if (rest.Contains("alternatives")) items = items.Where(p => p.CategoryCodes?.Any(c => askedCodes.Contains(c.Code)) == true);
                if (rest.Contains("related")) items = items.Where(p => p.CategoryCodes?.Any(c => askedCodes.Contains(c.Code)) != true);
                if (categories.Count > 0) items = items.Where(p => nodes.Any(c => Catalog.InCategory(s, p, c.Code)));
                return Wire.Json(items.Take(10).Select(p => new RecommendationResponse.Item { GimaId = p.GimaId }).ToArray());
            }
        });
    }
}
