/*
 * Tests the profile editing screens and the personal cabinet service. Most tests build a TestApp,
 * resolve IUserContext, seed its Profile and resolve the screen from the app. Fields are then
 * changed, or a save is run against the app's fake backend answers. Each test that sets the
 * profile resets it to null in finally, whether the asserts pass or not. The birthday test swaps
 * the current culture and restores it the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Globalization;
using System.Threading.Tasks;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DTO;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.Profile;
using Lanmerio.Tests.Core;
using static Lanmerio.Tests.Profile.Edges;
using Xunit;

namespace Lanmerio.Tests.Profile;

/// <summary>
/// The profile can be saved only when something changed and the fields pass the checks: the
/// first name is required, the last name and e-mail may be empty but must be well formed.
/// </summary>
[Collection(AppCollection.Name)]
public class ProfileFieldValidationTests
{
    [Fact]
    public void Saving_needs_a_change_a_valid_first_name_and_a_well_formed_last_name_and_e_mail_when_given()
    {
        // Each test builds its own TestApp, and the user context and screen are resolved from it.
        var app = new TestApp();
        var user = app.Resolve<IUserContext>();
        user.Profile = new ProfileModel { FirstName = "Иван", LastName = "Петров", Email = "ivan@mail.example", Phone = "79990000001", Subscribes = new List<SubscriptionModel>() };
        try
        {
            var screen = app.Resolve<UserDataViewModel>();
            // The seeded profile is unchanged, so saving stays disabled even though every field is
            // valid.
            Assert.False(screen.IsSaveButtonEnabled);

            screen.FirstName = "";
            Assert.False(screen.IsSaveButtonEnabled);
            // Per the expectations here, a single hyphen and a trailing space are accepted, while
            // a doubled hyphen is rejected.
            screen.FirstName = "Анна-Мария ";
            Assert.True(screen.IsSaveButtonEnabled);
            screen.FirstName = "Анна--Мария";
            Assert.False(screen.IsSaveButtonEnabled);
            screen.FirstName = "Анна";

            // An empty last name still allows saving, but one containing a digit does not.
            screen.LastName = "";
            Assert.True(screen.IsSaveButtonEnabled);
            screen.LastName = "Петров2";
            Assert.False(screen.IsSaveButtonEnabled);
            screen.LastName = "Петрова";

            // The test expects an upper-case letter in the e-mail to block saving and a trailing
            // space to be accepted.
            screen.NewEmail = "anna@Mail.example";
            Assert.False(screen.IsSaveButtonEnabled);
            screen.NewEmail = "anna@mail.example ";
            Assert.True(screen.IsSaveButtonEnabled);
        }
        finally
        {
            user.Profile = null;
        }
    }

    [Fact]
    public async Task A_save_the_server_refuses_leaves_the_profile_as_it_was_and_the_change_unsaved()
    {
        var app = new TestApp();
        var user = app.Resolve<IUserContext>();
        // A level 80 token is saved first so the save request goes out with a token and reaches
        // the refusing backend answer.
        await app.Resolve<ITokenService>().SaveToken(new TokenModel("token80", TokenLevel.L80));
        // Every profile save gets a 400 with an error body.
        app.Backend.Answer("/clientprofile/profile", HttpStatusCode.BadRequest, "{\"error\":1,\"Msg\":\"refused\"}");
        user.Profile = new ProfileModel { FirstName = "Иван", LastName = "Петров", Gender = Gender.Male, Email = "ivan@mail.example", Phone = "79990000001", Subscribes = new List<SubscriptionModel>() };
        try
        {
            var screen = app.Resolve<UserDataViewModel>();
            screen.Gender = Gender.Female;
            // After the refused save, the user context still holds Male and the save button stays
            // visible, so the change is not lost.
            await screen.SaveChanges();

            Assert.Equal(Gender.Male, user.Profile.Gender);
            Assert.True(screen.IsSaveButtonVisible);
        }
        finally
        {
            user.Profile = null;
        }
    }

    [Fact]
    public async Task Two_channels_switched_within_a_second_are_both_saved()
    {
        var app = new TestApp();
        var user = app.Resolve<IUserContext>();
        await app.Resolve<ITokenService>().SaveToken(new TokenModel("token80", TokenLevel.L80));
        // Each answer is delayed by 500 ms, so the second switch happens while the first request
        // is still pending. Both must still reach the backend, and the refusal does not matter
        // here.
        app.Backend.Answer("/clientprofile/profile", async _ =>
        {
            await Task.Delay(500);
            return FakeBackend.Json(HttpStatusCode.BadRequest, "{\"error\":1,\"Msg\":\"refused\"}");
        });
        user.Profile = new ProfileModel { FirstName = "Иван", Phone = "79990000001", Subscribes = new List<SubscriptionModel>() };
        try
        {
            var screen = app.Resolve<SubscriptionsViewModel>();
            var type = new SubscriptionTypeModel { Id = 1, Title = "Акции и скидки" };
            // Two different channels of the same subscription type are switched on back to back,
            // without awaiting between them.
            screen.OnSwitchSubscription(new SubscriptionItemViewModel(new SubscriptionCommunicationModel(6, "sms"), type, false), true);
            screen.OnSwitchSubscription(new SubscriptionItemViewModel(new SubscriptionCommunicationModel(1, "email"), type, false), true);

            // Backend requests are recorded as strings that begin with the HTTP method, so this
            // counts the POSTs to the profile endpoint.
            await Eventually(() => app.Backend.Requests.Count(r => r.StartsWith("POST") && r.Contains("/clientprofile/profile")) == 2);
        }
        finally
        {
            user.Profile = null;
        }
    }

    [Fact]
    public async Task A_birthday_the_profile_service_keeps_reads_as_the_same_day_in_a_month_first_culture()
    {
        var culture = CultureInfo.CurrentCulture;
        // Under a month-first culture, both the day.month.year and year-month-day forms must still
        // read as the same day.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        try
        {
            // The app saves the birthday as day.month.year; the seeded account has it as year-month-day.
            foreach (var birthday in new[] { "14.05.1990", "1990-05-14" })
            {
                // A fresh Edge is made per format, and its GetProfile answer carries only the
                // birthday.
                var (api, _) = Edge<IPersonalCabinetApi>.Create(("GetProfile", _ => new ProfileResponseDto { Profile = new ProfileDto { Birthday = birthday } }));
                var profile = await new PersonalCabinetService(api, Executor()).GetProfile("token80");
                Assert.Equal(new DateTime(1990, 5, 14), profile.Value.Birthday);
            }
        }
        finally
        {
            // Restores the culture saved before the test so that later tests run under the
            // original one.
            CultureInfo.CurrentCulture = culture;
        }
    }
}
