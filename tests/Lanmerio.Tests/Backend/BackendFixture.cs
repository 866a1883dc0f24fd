using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Lanmerio.Backend;
using Lanmerio.Common.PersonalCabinet;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Refit;

namespace Lanmerio.Tests.Backend
{
    /// <summary>
    /// One backend stand-in per test class, on a free 127.0.0.1 port, read through the app's own Refit
    /// interfaces with the settings Setup.cs registers, under the production base paths.
    /// </summary>
    public sealed class BackendFixture : IDisposable
    {
        public const string KnownPhone = "79990000001";

        // Path prefixes the *BaseUrlProvider classes give for production.
        public const string Lk = "/lk", Ecom = "/ecom", Admin = "/v2/api", Loyalty = "/loyalty";

        private static int _nextPhone = new Random().Next(1000000, 8000000);

        public WebApplication App { get; }
        public string Origin { get; }
        public HttpClient Raw { get; }

        public BackendFixture()
        {
            App = BackendHost.Start("http://127.0.0.1:0");
            Origin = BackendHost.Addresses(App).First().TrimEnd('/');
            Raw = new HttpClient { BaseAddress = new Uri(Origin) };
        }

        public T Api<T>(string basePath) => RestService.For<T>(
            new HttpClient { BaseAddress = new Uri(Origin + basePath) },
            new RefitSettings(new NewtonsoftJsonContentSerializer(new JsonSerializerSettings())));

        /// <summary>A phone number no other test uses: a fresh, empty account on sign-in.</summary>
        public static string NewPhone() => "7999" + System.Threading.Interlocked.Increment(ref _nextPhone).ToString("D7");

        public async Task<string> LastPin(string phone) =>
            (string)JObject.Parse(await Raw.GetStringAsync("/_test/pin/" + phone))["pin"];

        /// <summary>The sign-in job: service token, SMS PIN, PIN read back, user token.</summary>
        public async Task<string> SignIn(string phone)
        {
            var cabinet = Api<IPersonalCabinetApi>(Lk);
            var token20 = (await cabinet.Token20("service")).AccessToken;
            await cabinet.CheckPhone(token20, phone, "device-1", false);
            return (await cabinet.Token80(phone, await LastPin(phone), "device-1")).AccessToken;
        }

        public void Dispose()
        {
            Raw.Dispose();
            App.StopAsync().GetAwaiter().GetResult();
            ((IAsyncDisposable)App).DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
