/*
 * Holds the application settings: maintenance texts, version info, RocketRetail and Yandex Maps
 * models, loyalty, game and feedback settings, and a set of feature flags. Values come in once
 * through constructors and are exposed as get-only properties. StampsConfig is the one settable
 * member of AppConfig. GameConfig is the one type that derives a value when built: it turns its
 * banner flag off when no banner media is given and replaces null banner URLs with empty text.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.Common;
using Lanmerio.Common.LoyaltyProgram.Models;

namespace Lanmerio.Common.AdminTool.Models
{
    /// <summary>
    /// Apart from StampsConfig, each constructor argument goes straight into a get-only property
    /// with no null or range checks, so whatever the caller passes, nulls included, is exposed
    /// unchanged.
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// The rocketRetailModel argument is exposed as RocketRetail; every other argument keeps
        /// its own name in property form.
        /// </summary>
        public AppConfig(int bannerAutoscrollDelay,
            MaintenanceType maintenanceStatus,
            string maintenanceTitle,
            string maintenanceMessage,
            string maintenanceButtonTitle,
            AppVersion appVersion,
            RocketRetailModel rocketRetailModel,
            YandexMapsModel yandexMapsModel,
            LoyaltyProgram.Models.Loyalty loyalty,
            LoyaltyConfig loyaltyConfig,
            GameConfig gameConfig,
            FeedbackConfig feedbackConfig,
            bool digeneticaEnabled,
            bool autohintsEnabled,
            string mainInformerText,
            bool priceCheckerEnabled,
            AudienceType pricecheckerAudience,
            bool priceCheckerMWEventsEnabled,
            bool giftCardsEnabled,
            bool isChatEnabled)
        {
            BannerAutoscrollDelay = bannerAutoscrollDelay;
            MaintenanceStatus = maintenanceStatus;
            MaintenanceTitle = maintenanceTitle;
            MaintenanceMessage = maintenanceMessage;
            MaintenanceButtonTitle = maintenanceButtonTitle;
            RocketRetail = rocketRetailModel;
            YandexMapsModel = yandexMapsModel;
            AppVersion = appVersion;
            Loyalty = loyalty;
            LoyaltyConfig = loyaltyConfig;
            GameConfig = gameConfig;
            FeedbackConfig = feedbackConfig;
            DigeneticaEnabled = digeneticaEnabled;
            AutohintsEnabled = autohintsEnabled;
            MainInformerText = mainInformerText;
            PriceCheckerEnabled = priceCheckerEnabled;
            PricecheckerAudience = pricecheckerAudience;
            PriceCheckerMWEventsEnabled = priceCheckerMWEventsEnabled;
            GiftCardsEnabled = giftCardsEnabled;
            IsChatEnabled = isChatEnabled;
        }

        /// <summary>
        /// Stored without validation, so a zero or negative delay is passed on unchanged to
        /// whatever reads it.
        /// </summary>
        public int BannerAutoscrollDelay { get; }

        public MaintenanceType MaintenanceStatus { get; }
        public string MaintenanceTitle { get; }
        public string MaintenanceMessage { get; }
        public string MaintenanceButtonTitle { get; }
        public RocketRetailModel RocketRetail { get; }
        public YandexMapsModel YandexMapsModel { get; }
        public AppVersion AppVersion { get; }
        public Loyalty Loyalty { get; }
        public LoyaltyConfig LoyaltyConfig { get; }
        /// <summary>
        /// Not a constructor argument, so it stays null until a caller assigns it after
        /// construction; readers must handle the unset case.
        /// </summary>
        public StampsConfig StampsConfig { get; set; }
        public GameConfig GameConfig { get; }
        public FeedbackConfig FeedbackConfig { get; }
        public bool DigeneticaEnabled { get; }
        public bool AutohintsEnabled { get; }
        public string MainInformerText { get; }
        public bool PriceCheckerEnabled { get; }
        public AudienceType PricecheckerAudience { get; }
        public bool PriceCheckerMWEventsEnabled { get; }
        public bool GiftCardsEnabled { get; }
        public bool IsChatEnabled { get; }
    }

    /// <summary>
    /// Contact details stored as given; either value may be null because the constructor does not
    /// check them.
    /// </summary>
    public class FeedbackConfig
    {
        public FeedbackConfig(string phoneNumber, string email)
        {
            PhoneNumber = phoneNumber;
            Email = email;
        }

        public string PhoneNumber { get; }

        public string Email { get; }
    }

    /// <summary>
    /// Game promotion settings, stored as given except the banner fields, which are normalised
    /// below; BeginsOn and EndsOn are not compared to each other here.
    /// </summary>
    public class GameConfig
    {
        public GameConfig(string name,
            bool gameEnabled,
            DateTime beginsOn,
            DateTime endsOn,
            string url,
            bool customSplashAnimationEnabled,
            string customSplashAnimationUrl,
            List<GameAnimation> animations,
            string buttonText,
            string popupText,
            bool bannerEnabled,
            string bannerAnimationUrl,
            string bannerImageUrl)
        {
            Name = name;
            GameEnabled = gameEnabled;
            BeginsOn = beginsOn;
            EndsOn = endsOn;
            Url = url;
            CustomSplashAnimationEnabled = customSplashAnimationEnabled;
            CustomSplashAnimationUrl = customSplashAnimationUrl;
            Animations = animations;
            ButtonText = buttonText;
            PopupText = popupText;
            // The banner counts as enabled only if the flag is set and at least one banner URL has
            // non-whitespace text. Example: bannerEnabled true, animation URL "  " and image URL
            // null give false; the same flag with image URL "b.png" gives true.
            BannerEnabled = bannerEnabled &&
                            (!string.IsNullOrWhiteSpace(bannerAnimationUrl) ||
                             !string.IsNullOrWhiteSpace(bannerImageUrl));
            // Null URLs become empty strings, so readers of BannerAnimationUrl and BannerImageUrl
            // never see null; whitespace-only values are kept as they are.
            BannerAnimationUrl = bannerAnimationUrl ?? string.Empty;
            BannerImageUrl = bannerImageUrl ?? string.Empty;
        }

        public string Name { get; }

        public bool GameEnabled { get; }

        public DateTime BeginsOn { get; }

        public DateTime EndsOn { get; }

        public string Url { get; }

        public bool CustomSplashAnimationEnabled { get; }

        public string CustomSplashAnimationUrl { get; }

        public List<GameAnimation> Animations { get; }

        public string ButtonText { get; }

        public string PopupText { get; }

        public bool BannerEnabled { get; }

        public string BannerAnimationUrl { get; }

        public string BannerImageUrl { get; }
    }
}
