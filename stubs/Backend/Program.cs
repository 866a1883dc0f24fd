// Stand-in for the app's backend servers (cabinet and auth, e-commerce, loyalty, admin config,
// stores, orders, support chat, reviews, recommendations, analytics, payment). It serves the
// endpoints the app calls, under the path prefixes of the app's production base URLs, from
// in-memory state seeded by seed.json and kept in $LANMERIO_DATA_DIR between starts. It listens
// on 127.0.0.1 only:
//   dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080
// A test may also start it in its own process with BackendHost.Start("http://127.0.0.1:0").
using Lanmerio.Backend;

var app = BackendHost.Build(args);
if (app == null) return 2;
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("Backend stand-in listening on " + string.Join(", ", BackendHost.Addresses(app))));
app.Run();
return 0;

namespace Lanmerio.Backend
{
    public static class BackendHost
    {
        /// <summary>Builds the stand-in for the URLs in args (--urls), 127.0.0.1 only; null when a URL is not.</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var urls = builder.Configuration["urls"] ?? "http://127.0.0.1:5080";
            foreach (var url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                if (new Uri(url.Replace("*", "x")).Host != "127.0.0.1")
                {
                    Console.Error.WriteLine($"The backend stand-in listens on 127.0.0.1 only, not on {url}.");
                    return null;
                }
            }
            builder.WebHost.UseUrls(urls);
            builder.Logging.ClearProviders();

            var app = builder.Build();
            app.UseWebSockets();
            var state = new State(Path.Combine(AppContext.BaseDirectory, "seed.json"), Environment.GetEnvironmentVariable("LANMERIO_DATA_DIR"));

            app.Use(async (context, next) =>
            {
                try
                {
                    await next();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                lock (state.Gate) state.Save();
                Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} -> {context.Response.StatusCode}");
            });

            // Path prefixes of the production base URLs (the *BaseUrlProvider classes); the Android
            // stand-in's HTTP handler sends each backend host here, keeping the path.
            Admin.Map(app.MapGroup("/v2/api"), app.MapGroup("/ecom/content"), state);
            Auth.Map(app.MapGroup("/lk"), state);
            Stores.Map(app.MapGroup("/ecom"), state);
            Catalog.Map(app.MapGroup("/ecom"), state);
            Cart.Map(app.MapGroup("/ecom"), state);
            Orders.Map(app.MapGroup("/ecom"), state);
            Lists.Map(app.MapGroup("/ecom"), state);
            Reviews.Map(app.MapGroup("/ecom"), app, state);
            Content.Map(app.MapGroup("/v2/api"), app, state);
            Feedback.Map(app.MapGroup("/ecom"), app, state);
            Pay.Map(app, state);
            Loyalty.Map(app.MapGroup("/loyalty"), app.MapGroup("/v2/api"), state);
            Tracking.Map(app, state);
            Test.Map(app.MapGroup("/_test"), state);

            app.MapFallback((HttpContext context) => Wire.Json(new { error = 404, Msg = "not served by the backend stand-in: " + context.Request.Path }, 404));
            return app;
        }

        /// <summary>Starts the stand-in on url (port 0 takes a free one) and returns it running.</summary>
        public static WebApplication Start(string url)
        {
            var app = Build(new[] { "--urls", url }) ?? throw new ArgumentException("127.0.0.1 only", nameof(url));
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        /// <summary>The addresses it listens on, with the ports actually bound.</summary>
        public static IEnumerable<string> Addresses(WebApplication app) =>
            app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>()
                .Features.Get<Microsoft.AspNetCore.Hosting.Server.Features.IServerAddressesFeature>()?.Addresses ?? Enumerable.Empty<string>();
    }
}
