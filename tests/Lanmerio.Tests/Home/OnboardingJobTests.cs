using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;

namespace Lanmerio.Tests.Home
{
    /// <summary>The home page's onboarding story and, once it is read, the tooltip tour, in an app started as the host starts it.</summary>
    [Collection(AppCollection.Name)]
    public sealed class OnboardingJobTests : System.IDisposable
    {
        private readonly StartedApp _app = new();

        public void Dispose() => _app.Dispose();

        [Fact]
        public void TheOnboardingStoryAndThenTheTooltipShowOnHome()
        {
            _app.SignIn();
            Assert.Contains("Покажите карту на кассе или оплатите заказ в приложении.", _app.WaitForText("Покажите карту на кассе или оплатите заказ в приложении."));

            _app.Touch("tap onboardings_button");
            Assert.Contains("Нажмите, чтобы показать карту на кассе.", _app.WaitForText("Нажмите, чтобы показать карту на кассе."));
        }
    }
}
