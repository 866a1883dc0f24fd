using System.Threading;
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;

namespace Lanmerio.Tests.Backend
{
    /// <summary>Jobs that rest on what the backend answers, each in an app started as the host starts it and signed in as the known account.</summary>
    [Collection(AppCollection.Name)]
    public sealed class BackendLeftoverJobsTests : System.IDisposable
    {
        private readonly StartedApp _app = new();

        public BackendLeftoverJobsTests()
        {
            _app.SignInPastTheTour();
        }

        public void Dispose() => _app.Dispose();

        [Fact]
        public void TheSubscriptionsNameTheirChannelsAndATurnedOnSwitchIsSaved()
        {
            _app.Touch("tap profile_tabbar_item", "tap userDataView", "tap card_subscription");
            var subscriptions = _app.WaitForText("subscription_title");
            Assert.Contains("subscription_title TextView \"СМС-сообщения\"", subscriptions);
            Assert.Contains("subscription_title TextView \"Push-уведомления\"", subscriptions);

            _app.Touch("tap sub_switch 1");
            // The switch is saved a second after it was last turned; a refused save shows the error cell.
            Thread.Sleep(3000);
            Assert.DoesNotContain("Упс!", _app.Touch("screen"));
        }

        [Fact]
        public void PointsGivenToAPhoneOutsideTheProgrammeAreRefusedUnderThePhone()
        {
            _app.Touch("tap cashback_tabbar_item", "tap pointsButton", "tap \"Родным и друзьям\"",
                "type outlinedTextInput_inputEditText 1 9990000099", "type outlinedTextInput_inputEditText 2 100",
                "tap transfer_button", "tap android:button1");
            Assert.Contains("outlinedTextInput_error TextView \"Получатель не участвует в программе лояльности\" Visible",
                _app.WaitForText("outlinedTextInput_error TextView \"Получатель"));
        }

        [Fact]
        public void HomesLastOrderIsRepeatedIntoTheCart()
        {
            _app.WaitForText("home_orders_card CardView Visible");
            _app.Touch("tap order_repeat_button");
            Assert.Contains("cart_item_title TextView \"Сыр Российский 45%\" Visible", _app.WaitForText("cart_item_title"));
        }
    }
}
