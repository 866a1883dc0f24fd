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
            // After sends the control before the app is launched, so even the first splash meets
            // the refusal.
            using var app = StartedApp.After("/_test/update-required/true");

            Assert.Contains("Обновите приложение до последней версии", app.WaitForText("Обновите приложение"));
        }

        [Fact]
        public void AStartBehindAVpnAsksToTurnItOffAndKeepsTheCardOnTheSplash()
        {
            using var app = new StartedApp();
            app.SignIn();
            Assert.NotNull(app.WaitForScreen<AndroidX.Fragment.App.Fragment>("Lanmerio.Android.Home.HomeFragment"));
            // Sent only once home is resumed, so the sign-in above is not affected and only the
            // restart through the link meets it.
            app.Control("/_test/vpn/true");

            // A link starts the app again, from its splash.
            app.Touch("link lanmerio://cabinet");

            Assert.NotNull(app.WaitForScreen<AndroidX.Fragment.App.Fragment>("Lanmerio.Android.Vpn.VpnDialogFragment"));
            Assert.Contains("попробуйте выключить VPN", app.WaitForText("попробуйте выключить VPN"));
            // The card number still read from the screen shows the splash keeps the card view
            // beneath the VPN dialog.
            Assert.Contains("qr_code_card_number TextView \"2775000000000017", app.WaitForText("qr_code_card_number TextView \"2775000000000017"));
        }
    }
}
