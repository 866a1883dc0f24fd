using Google.Android.Material.BottomNavigation;
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;
using Fragment = AndroidX.Fragment.App.Fragment;
using Resource = Lanmerio.Android.Resource;

namespace Lanmerio.Tests.Home
{
    /// <summary>The home page's onboarding story and tooltip tour, which come one after the other in either order (the tour also on the loyalty tab), in an app started as the host starts it.</summary>
    [Collection(AppCollection.Name)]
    public sealed class OnboardingJobTests : System.IDisposable
    {
        private readonly StartedApp _app = new();

        public void Dispose() => _app.Dispose();

        [Fact]
        public void TheOnboardingStoryAndTheTooltipShowOnHomeOneAfterTheOther()
        {
            _app.SignIn();
            var seen = _app.PastTheTour();
            Assert.Contains("Покажите карту на кассе или оплатите заказ в приложении.", seen);
            Assert.Contains("Нажмите, чтобы показать карту на кассе.", seen);
            Assert.DoesNotContain("tooltip_card_button Button \"Понятно\" Visible", seen);
        }

        [Fact]
        public void TheLoyaltyTabOpenedBeforeHomesTourShowsTheTourThere()
        {
            _app.SignIn();
            var home = _app.WaitForScreen<Fragment>("Lanmerio.Android.Home.HomeFragment");

            // Chosen as soon as home is up, before home's popups cover the tab bar.
            _app.OnMain(() => home.Activity.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view).SelectedItemId = Resource.Id.cashback_tabbar_item);

            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.LoyaltyProgram.LoyaltyTabFragment"));
            Assert.Contains("tooltip_header AppCompatTextView \"Ваша карта\" Visible", _app.WaitForText("tooltip_header"));
        }
    }
}
