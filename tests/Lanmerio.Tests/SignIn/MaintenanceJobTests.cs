/*
 * Starts the app as the host does, after a control request that puts the maintenance screen up,
 * and checks that its text is shown. The test then ends maintenance through a second control
 * request and taps the retry button. It expects the login activity with its sign-in button.
 */
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;

namespace Lanmerio.Tests.SignIn
{
    /// <summary>The maintenance screen at start, in an app started as the host starts it.</summary>
    [Collection(AppCollection.Name)]
    public sealed class MaintenanceJobTests : System.IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own started app, which
        /// Dispose closes.
        /// </summary>
        private readonly StartedApp _app = StartedApp.After("/_test/maintenance/4");

        public void Dispose() => _app.Dispose();

        [Fact]
        public void RetryOnceMaintenanceIsOverRestartsTheAppIntoSignIn()
        {
            Assert.Contains("Технические работы", _app.WaitForText("Технические работы"));
            _app.Control("/_test/maintenance/1");
            _app.Touch("tap action_button");
            Assert.NotNull(_app.WaitForScreen<global::Android.App.Activity>("Lanmerio.Android.Authorization.LoginActivity"));
            Assert.Contains("auth_or_register_sign_button", _app.WaitForText("auth_or_register_sign_button"));
        }
    }
}
