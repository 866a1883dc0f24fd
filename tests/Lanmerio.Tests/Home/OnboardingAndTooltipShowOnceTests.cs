/*
 * Checks, across simulated app sessions, that the onboarding and the tooltip tour each appear at
 * most once per session and stop once their stored count is reached. Each local Session() helper
 * builds a fresh test app, which acts as a new session. Preferences outlives those apps, so the
 * counts carry from one session to the next. Each test first clears its stored counter, so that
 * earlier runs do not leak in. Onboardings come from a stubbed backend answer and tooltips from a
 * stubbed repository.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AdminTool.Onboardings;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Tooltips;
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Profile;
using Microsoft.Maui.Storage;
using Xunit;

namespace Lanmerio.Tests.Home
{
    /// <summary>
    /// Onboardings and the tooltip tour show once per session, and in at most as many sessions as
    /// their show count; the counts are kept in Preferences (a sign-in starts the onboardings' over).
    /// </summary>
    [Collection(AppCollection.Name)]
    public class OnboardingAndTooltipShowOnceTests
    {
        // Shown on the home page to delivery customers, in at most two sessions.
        private const string Onboardings = "[{\"guid\":\"home-tips\",\"position\":[\"home_page\"],\"delivery_type\":[\"delivery\"],\"priority\":1,\"show_count\":2}]";

        /// <summary>
        /// Builds one session: a new TestApp with config and store, and the onboarding endpoint
        /// answered with the single home-page delivery onboarding. The receiving method is set so
        /// that the onboarding's delivery filter matches. Each call gives a fresh
        /// OnboardingsManager, while the counts kept in Preferences carry over.
        /// </summary>
        private static async Task<(TestApp App, OnboardingsManager Manager)> Session()
        {
            var app = await (await new TestApp().WithAppConfig()).WithStore();
            app.Backend.Answer("/onboardings", HttpStatusCode.OK, Onboardings);
            // Before the customer picks a method the region default counts as delivery.
            app.Resolve<IEcomContext>().ReceivingMethod = ReceivingMethod.RegionDefault;
            return (app, app.Resolve<OnboardingsManager>());
        }

        [Fact]
        public async Task An_onboarding_shows_once_a_session_until_its_show_count_and_again_after_a_sign_in()
        {
            // Clears the persisted counter so the show_count of 2 is measured from zero; otherwise
            // an earlier run could leave the onboarding already used up.
            Preferences.Clear("OnboardingShowCount");

            var (_, first) = await Session();
            // It shows on the home page but not on the loyalty page, because the onboarding's
            // position list holds only home_page.
            Assert.True(await first.ShouldShowOnboardings(OnboardingPositionType.HomePage));
            Assert.False(await first.ShouldShowOnboardings(OnboardingPositionType.LoyaltyPage));
            first.OnboardingShown("home-tips", OnboardingPositionType.HomePage);
            // Once it is marked shown, the same manager refuses it for the rest of the session,
            // even though one of its two shows remains.
            Assert.False(await first.ShouldShowOnboardings(OnboardingPositionType.HomePage));

            var (_, second) = await Session();
            // A new session shows it again, since the count stands at 1 of 2.
            Assert.True(await second.ShouldShowOnboardings(OnboardingPositionType.HomePage));
            second.OnboardingShown("home-tips", OnboardingPositionType.HomePage);

            var (app, third) = await Session();
            // Third session: two shows are recorded, equal to show_count 2, so it is refused.
            Assert.False(await third.ShouldShowOnboardings(OnboardingPositionType.HomePage));
            await app.Resolve<IUserContext>().LogIn();
            // After the sign-in the same manager, still in the third session, offers it again
            // because the stored count was restarted.
            Assert.True(await third.ShouldShowOnboardings(OnboardingPositionType.HomePage));
        }

        [Fact]
        public async Task The_tooltip_tour_shows_once_a_session_in_as_many_sessions_as_its_first_tip_allows()
        {
            // Removes the tour counter from the admin-context preferences store so this run counts
            // sessions from zero.
            Preferences.Remove("NumberOfTooltipPopups", AdminContext.ADMIN_CONTEXT_PREFERENCES);
            // The first tip's second constructor argument, 2, is the session limit the test
            // expects; the second tip's 5 would allow more sessions and is not the one followed.
            var tour = new[]
            {
                new Tooltip(1, 2, TooltipTargetType.LoyaltyCard, "Карта", TooltipTitleIconType.None, "", AudienceType.All),
                new Tooltip(2, 5, TooltipTargetType.Marks, "Марки", TooltipTitleIconType.Marks, "", AudienceType.All),
            };
            // A fresh app gives a new IAdminContext for each session, while the repository stub
            // returns the same two-tip tour every time. The manager is built directly with a
            // signed-in user.
            async Task<(TooltipsManager Tooltips, IAdminContext Admin)> Session()
            {
                var admin = (await new TestApp().WithAppConfig()).Resolve<IAdminContext>();
                var repository = Edge<ITooltipsRepository>.Create(("GetTooltips", _ => Result.Success<Tooltip[], DomainError>(tour))).Api;
                return (new TooltipsManager(admin, new SignedInUser(), repository), admin);
            }

            var (tooltips, admin) = await Session();
            // Without the stamps balance in the config the stamps tip is left out.
            Assert.Equal(new[] { TooltipTargetType.LoyaltyCard }, (await tooltips.GetTooltips()).Value.Select(t => t.Target));
            // Recording the popup as shown ends the tour for this session, so the next call fails
            // with NoDataError instead of returning tips.
            admin.OnTooltipPopupShown();
            Assert.IsType<NoDataError>((await tooltips.GetTooltips()).Error);

            (tooltips, admin) = await Session();
            // Second session: the count is 1 of 2, so the tour is offered again.
            Assert.True((await tooltips.GetTooltips()).IsSuccess);
            admin.OnTooltipPopupShown();

            (tooltips, _) = await Session();
            // Third session: two shows have reached the first tip's limit of 2.
            Assert.IsType<NoDataError>((await tooltips.GetTooltips()).Error);
        }
    }
}
