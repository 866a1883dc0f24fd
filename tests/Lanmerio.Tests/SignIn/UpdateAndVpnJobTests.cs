using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;

namespace Lanmerio.Tests.SignIn
{
    /// <summary>Starts the backend refuses: an app version it no longer takes, a connection through a VPN.</summary>
    [Collection(AppCollection.Name)]
    public sealed class UpdateAndVpnJobTests
    {
        [Fact]
        public void AnAppVersionTheBackendRefusesAsksForTheUpdate()
        {
            using var app = StartedApp.After("/_test/update-required/true");

            Assert.Contains("Обновите приложение до последней версии", app.WaitForText("Обновите приложение"));
        }

        [Fact]
        public void AStartBehindAVpnAsksToTurnItOff()
        {
            using var app = StartedApp.After("/_test/vpn/true");

            Assert.NotNull(app.WaitForScreen<AndroidX.Fragment.App.Fragment>("Lanmerio.Android.Vpn.VpnDialogFragment"));
            Assert.Contains("попробуйте выключить VPN", app.WaitForText("попробуйте выключить VPN"));
        }
    }
}
