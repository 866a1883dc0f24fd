/*
 * Checks sign-in and networking rules on services resolved from a TestApp whose fake backend
 * answers chosen paths. The rules cover PIN attempts, session expiry, environment switching,
 * universal links, maintenance and VPN screens, retries and timeouts. Results are read from what
 * the app exposes: Backend.Requests, Messages.Shown, Restart.Count and Navigation.Opened.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Maintenance;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.Profile.Stores;
using Lanmerio.Common.Promotions;
using Lanmerio.Common.SafeEntrance.Managers;
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.PersonalCabinet.Interactors;
using Lanmerio.Common.UniversalLinks;
using Lanmerio.Common.Vpn;
using Lanmerio.Tests.Core;
using Xunit;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Tests.SignIn
{
    /// <summary>
    /// Runs in the shared app collection, so it does not run in parallel with the other tests in
    /// that collection.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class SignInRulesTests
    {
        [Fact]
        public async Task Three_wrong_PINs_remove_the_PIN_and_sign_the_user_out()
        {
            var app = new TestApp();
            // A token is saved first so that signing out has a session to end with a logout
            // request.
            await app.Resolve<ITokenService>().SaveToken(new TokenModel("token80", TokenLevel.L80));
            var safeEntrance = app.Resolve<ISafeEntranceManager>();
            // Removes any stored PIN so that creating one starts from a clean state.
            safeEntrance.RemovePinCode();
            await safeEntrance.CreatePinCodeAsync("1234");

            // A right PIN gives back all three attempts.
            Assert.False(await safeEntrance.ValidateEnteredPinCodeAsync("0000"));
            Assert.False(await safeEntrance.ValidateEnteredPinCodeAsync("1111"));
            // The correct PIN leaves the next two failures short of the limit, so the PIN survives
            // them and no restart happens.
            Assert.True(await safeEntrance.ValidateEnteredPinCodeAsync("1234"));
            Assert.False(await safeEntrance.ValidateEnteredPinCodeAsync("0000"));
            Assert.False(await safeEntrance.ValidateEnteredPinCodeAsync("1111"));
            Assert.True(safeEntrance.IsPinCodeCreated);
            Assert.Equal(0, app.Restart.Count);
            // This is the third failure in a row. It removes the PIN, sends a logout request and
            // restarts the app once.
            Assert.False(await safeEntrance.ValidateEnteredPinCodeAsync("2222"));

            Assert.False(safeEntrance.IsPinCodeCreated);
            Assert.Equal(3, safeEntrance.NumberOfPinCodeReEnters);
            Assert.Contains(app.Backend.Requests, r => r.Contains("/clientauth/logout"));
            Assert.Equal(1, app.Restart.Count);
        }

        [Fact]
        public async Task A_token_the_server_refuses_at_the_start_s_profile_sync_is_an_expired_session()
        {
            var app = new TestApp();
            await app.Resolve<ITokenService>().SaveToken(new TokenModel("token80", TokenLevel.L80));
            // The profile endpoint refuses the saved token with 401, so the sync should report
            // SessionExpiredError.
            app.Backend.Answer("/clientprofile/profile", HttpStatusCode.Unauthorized, "{\"error\":401,\"Msg\":\"token is unknown or expired\"}");

            var sync = await app.Resolve<ProfileInteractor>().SyncProfile();

            Assert.IsType<SessionExpiredError>(sync.Error);
        }

        [Fact]
        public async Task An_expired_session_answer_signs_out_once_for_a_burst_of_requests()
        {
            var app = new TestApp();
            // Any request to this path gets a 401 with an expiry error.
            app.Backend.Answer("/catalog/order-fields", HttpStatusCode.Unauthorized, "{\"error\":102,\"Msg\":\"expired\"}");
            var executor = app.Resolve<IRequestExecutor>();
            var api = app.Resolve<IProductsApi>();

            // Two requests fail at the same time, yet only one expiry dialog and one restart may
            // follow.
            await Task.WhenAll(executor.Execute(_ => api.GetSortTypes()), executor.Execute(_ => api.GetSortTypes()));
            // Waits long enough for the sign-out that follows the expiry to finish before counting
            // dialogs and restarts.
            await Task.Delay(1600);

            Assert.Single(app.Messages.Shown, m => m == "dialog Сессия устарела");
            Assert.Equal(1, app.Restart.Count);
        }

        [Fact]
        public async Task Switching_the_environment_sends_the_next_requests_to_its_server_with_a_new_device_key()
        {
            var app = new TestApp();
            var environment = app.Resolve<IEnvironmentManager>();
            // Starts on Production and restores it in finally, so later tests in the collection
            // see Production.
            environment.CurrentEnvironment = Environment.Production;
            app.Backend.Answer("/udid", HttpStatusCode.OK, "{\"key\":\"device-key\"}");
            var adminTool = app.Resolve<IAdminToolService>();
            try
            {
                Assert.True((await adminTool.AppConfig()).IsSuccess);
                environment.CurrentEnvironment = Environment.Test;
                Assert.True((await adminTool.AppConfig()).IsSuccess);
            }
            finally
            {
                environment.CurrentEnvironment = Environment.Production;
            }

            // Each environment first registers the device key and then fetches its config, on that
            // environment's own host. The production base path has /v2 and the test one does not.
            Assert.Equal(new[]
            {
                "POST https://mobile.shop.example/v2/api/udid",
                "GET https://mobile.shop.example/v2/api/app-config",
                "POST https://test-mobile.shop.example/api/udid",
                "GET https://test-mobile.shop.example/api/app-config",
            }, app.Backend.Requests.Where(r => r.EndsWith("/udid") || r.EndsWith("/app-config")));
        }

        [Fact]
        public async Task Universal_links_open_the_screen_their_path_names_with_the_id_from_the_query()
        {
            var app = new TestApp();
            var links = app.Resolve<IUniversalLinksService>();

            // A link to another host is not handled, while the app's own scheme is.
            Assert.False(links.ShouldHandleLink("https://other.example/store?id=42"));
            Assert.True(links.ShouldHandleLink("lanmerio://store?id=42"));
            await links.HandleLink("lanmerio://store?id=42");
            // An https link on the link host, with a trailing slash in the path, still reads its
            // id from the query.
            await links.HandleLink("https://mlnk.shop.example/promotion/?id=7");

            Assert.Equal(typeof(StoreDetailsViewModel), app.Navigation.Opened[0].Screen);
            Assert.Equal(42, ((StoreDetailsViewModel.Parameter)app.Navigation.Opened[0].Parameter).StoreId);
            Assert.Equal(typeof(PromotionViewModel), app.Navigation.Opened[1].Screen);
            Assert.Equal(7, ((PromotionViewModel.Parameter)app.Navigation.Opened[1].Parameter).PromotionId);
            // Once both links have been awaited, navigation is no longer in progress.
            Assert.False(links.IsNavigating);
        }

        /// <summary>
        /// Per the cases: maintenance_status 4 blocks start and shows maintenance, 1 lets it
        /// through, and a 403 on the config shows the VPN screen.
        /// </summary>
        [Theory]
        [InlineData(HttpStatusCode.OK, "{\"maintenance_status\":4}", true, "maintenance")]
        [InlineData(HttpStatusCode.OK, "{\"maintenance_status\":1}", false, null)]
        [InlineData(HttpStatusCode.Forbidden, "{}", true, "vpn")]
        public async Task The_app_config_decides_maintenance_and_VPN_screens(HttpStatusCode status, string config, bool blocked, string screen)
        {
            var app = new TestApp();
            app.Backend.Answer("/udid", HttpStatusCode.OK, "{\"key\":\"device-key\"}");
            app.Backend.Answer("/app-config", status, config);
            var maintenance = app.Resolve<MaintenanceManager>();

            Assert.Equal(blocked, await maintenance.CheckMaintenance());
            // Whether the screen appears from the check or on resume, it may be shown exactly
            // once, as the single-entry expectation below requires.
            maintenance.OnResumed();
            await Task.Delay(300);

            Assert.Equal(screen == null ? Array.Empty<string>() : new[] { screen }, app.Messages.Shown);
        }

        /// <summary>
        /// A connection failure is tried 4 times in all, while a server error answer is tried only
        /// once.
        /// </summary>
        [Theory]
        [InlineData(true, 4)]
        [InlineData(false, 1)]
        public async Task Only_connection_errors_are_retried(bool hostDown, int attempts)
        {
            var app = new TestApp();
            // Throwing HttpRequestException simulates an unreachable host, while a 500 is a real
            // answer from the server.
            app.Backend.Answer("/catalog/order-fields", _ => hostDown
                ? throw new HttpRequestException("503 Service Unavailable")
                : Task.FromResult(FakeBackend.Json(HttpStatusCode.InternalServerError, "{}")));
            var api = app.Resolve<IProductsApi>();

            var result = await app.Resolve<IRequestExecutor>().ExecuteWithRetryOnConnectionErrorPolicy(_ => api.GetSortTypes());

            Assert.True(result.IsFailure);
            Assert.Equal(attempts, app.Backend.Requests.Count);
        }

        [Fact]
        public async Task A_request_that_outlives_its_timeout_ends_as_a_VPN_error()
        {
            var app = new TestApp();
            app.Backend.Answer("/catalog/order-fields", async request =>
            {
                // The answer never arrives during the test. WaitAsync ends the handler after 10
                // seconds so it does not hang forever.
                await Task.Delay(Timeout.Infinite, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(10));
                return FakeBackend.Json(HttpStatusCode.OK, "{}");
            });
            var api = app.Resolve<IProductsApi>();

            // The pessimistic timeout strategy returns to the caller when the timeout expires
            // without waiting for the request to stop. That timeout is expected to surface as
            // VpnError.
            var result = await app.Resolve<IRequestExecutor>().ExecuteWithCustomTimeout(_ => api.GetSortTypes(), 1, default, Polly.Timeout.TimeoutStrategy.Pessimistic);

            Assert.IsType<VpnError>(result.Error);
        }
    }
}
