/*
 * Pushes the signed-in user's profile to the Yandex AppMetrica Android SDK. InitMetrica reads the
 * profile from the injected user context. With no profile, it only clears the AppMetrica profile
 * ID. Otherwise it builds an AppMetrica UserProfile from the profile fields, sets the profile ID
 * from the account ID, and then reports the profile.
 */
using Android.App;
using Com.Yandex.Metrica;
using Com.Yandex.Metrica.Profile;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.PersonalCabinet;
using System;
using CSharpFunctionalExtensions;
using Attribute = Com.Yandex.Metrica.Profile.Attribute;

namespace Lanmerio.Android.AppAnalytics.Appmetrica
{
    public class YandexMetricaAndroidSdk : IMetricaPlatformSdk
    {
        private IUserContext _userContext;

        public YandexMetricaAndroidSdk(IUserContext userContext)
        {
            _userContext = userContext;
        }

        public void InitMetrica()
        {
            var profile = _userContext.Profile;
            // The name falls back from LoyaltyId to FullName to an empty string. For example, a
            // null LoyaltyId with a FullName of "A B" gives "A B".
            var userName = profile?.LoyaltyId ?? profile?.FullName ?? string.Empty;

            if (profile == null)
            {
                YandexMetrica.SetUserProfileID("");
                return;
            }

            // Any gender value outside the three mapped ones throws here, so neither the ID nor
            // the profile is sent.
            var gender = profile.Gender switch
            {
                Lanmerio.Common.PersonalCabinet.DomainModels.Gender.Male => Com.Yandex.Metrica.Profile.GenderAttribute.Gender.Male,
                Lanmerio.Common.PersonalCabinet.DomainModels.Gender.Female => Com.Yandex.Metrica.Profile.GenderAttribute.Gender.Female,
                Lanmerio.Common.PersonalCabinet.DomainModels.Gender.Other => Com.Yandex.Metrica.Profile.GenderAttribute.Gender.Other,
                _ => throw new ArgumentOutOfRangeException()
            };

            // The birth date is optional; it is reported only when one has been filled in.
            var hasBirthday = profile.Birthday.HasValue;
            // The default date stands in only so that the parts can be read; they are applied only
            // when hasBirthday is true.
            var birthday = hasBirthday ? profile.Birthday.Value : default;
            var day = birthday.Day;
            var month = birthday.Month;
            var year = birthday.Year;

            var isEmployee = profile.IsLanmerioEmployee;
            var isSocial = profile.IsConfirmedSocialStatus;

            var userProfileBuilder = UserProfile.NewBuilder()
                .Apply(((StringAttribute)Attribute.Name()).WithValue(userName))
                .Apply(Attribute.Gender().WithValue(gender));
            if (hasBirthday)
                userProfileBuilder.Apply(Attribute
                    .BirthDate()
                    .WithBirthDate(year, month, day));
            // NotificationsEnabled is always reported as false, whatever the profile holds.
            var userProfile = userProfileBuilder
                .Apply(((BooleanAttribute)Attribute.NotificationsEnabled()).WithValue(false))
                .Apply(Attribute.CustomBoolean("FLAG_EMPLOYEE").WithValue(isEmployee))
                .Apply(Attribute.CustomBoolean("FLAG_SOCIAL").WithValue(isSocial))
                .Build();

            // The ID is set before ReportUserProfile so that the profile is attached to this
            // account.
            global::Com.Yandex.Metrica.YandexMetrica.SetUserProfileID(_userContext.Profile?.MagentoAccountId.ToString() ?? "");
            global::Com.Yandex.Metrica.YandexMetrica.ReportUserProfile(userProfile);
        }
    }
}
