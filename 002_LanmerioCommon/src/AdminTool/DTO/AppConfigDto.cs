/*
 * Holds the app settings the admin tool returns, read by Newtonsoft.Json through the snake_case
 * name in each JsonProperty attribute. Errors starts as an empty list, so a payload without an
 * errors key still leaves a non-null list to check. Nested sections and strings stay null when the
 * payload omits them. Bool, int and DateTime fields fall back to false, zero and
 * DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.AdminTool.Models;
using Lanmerio.Common.Common;
using Lanmerio.Common.LoyaltyProgram.Models;
using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool.DTO
{
    /// <summary>
    /// App settings as the admin tool sends them; a refused request carries Errors instead.
    /// </summary>
    public class AppConfigDto
    {
        /// <summary>
        /// Created here so callers can read Errors.Count without a null check when the answer has
        /// no errors key.
        /// </summary>
        [JsonProperty("errors")]
        public List<AppConfigErrorDto> Errors { get; set; } = new List<AppConfigErrorDto>();

        [JsonProperty("banner_autoscroll_delay")]
        public int BannerAutoscrollDelay { get; set; }

        /// <summary>
        /// Nullable, so a missing maintenance_status reads as null rather than as the enum member
        /// whose value is zero.
        /// </summary>
        [JsonProperty("maintenance_status")]
        public MaintenanceType? MaintenanceStatus { get; set; }

        [JsonProperty("maintenance_title")]
        public string MaintenanceTitle { get; set; }

        [JsonProperty("maintenance_message")]
        public string MaintenanceMessage { get; set; }

        [JsonProperty("maintenance_button_title")]
        public string MaintenanceButtonTitle { get; set; }

        [JsonProperty("app_version")]
        public AppVersion AppVersion { get; set; }

        [JsonProperty("rocket_retail")]
        public RocketRetailModel RocketRetail { get; set; }

        [JsonProperty("yandex_maps")]
        public YandexMapsModel YandexMaps { get; set; }

        [JsonProperty("loyalty")]
        public Loyalty Loyalty { get; set; }

        [JsonProperty("loyalty_config")]
        public LoyaltyConfig LoyaltyConfig { get; set; }

        [JsonProperty("game_name")]
        public string GameName { get; set; }

        [JsonProperty("game_enabled")]
        public bool GameEnabled { get; set; }

        /// <summary>
        /// Not nullable: a payload without game_begins_on or game_ends_on leaves DateTime.MinValue
        /// in these two fields rather than null.
        /// </summary>
        [JsonProperty("game_begins_on")]
        public DateTime GameBeginsOn { get; set; }

        [JsonProperty("game_ends_on")]
        public DateTime GameEndsOn { get; set; }

        [JsonProperty("game_url")]
        public string GameUrl { get; set; }

        [JsonProperty("game_custom_splash_animation_enabled")]
        public bool GameCustomSplashAnimationEnabled { get; set; }

        [JsonProperty("game_custom_splash_animation_url")]
        public string GameCustomSplashAnimationUrl { get; set; }

        /// <summary>
        /// Stays null, not empty, when game_animations is absent.
        /// </summary>
        [JsonProperty("game_animations")]
        public List<GameAnimation> GameAnimations { get; set; }

        [JsonProperty("game_button_text")]
        public string GameButtonText { get; set; }

        [JsonProperty("game_popup_text")]
        public string GamePopupText { get; set; }

        [JsonProperty("game_banner_enabled")]
        public bool GameBannerEnabled { get; set; }

        [JsonProperty("game_banner_animation_url")]
        public string GameBannerAnimationUrl { get; set; }

        [JsonProperty("game_banner_image_url")]
        public string GameBannerImageUrl { get; set; }

        [JsonProperty("feedback_phone_number")]
        public string FeedbackPhoneNumber { get; set; }

        [JsonProperty("feedback_email")]
        public string FeedbackEmail { get; set; }

        [JsonProperty("digenetica_enabled")]
        public bool DigeneticaEnabled { get; set; }

        [JsonProperty("autohints_enabled")]
        public bool AutohintsEnabled { get; set; }

        [JsonProperty("main_informer_text")]
        public string MainInformerText { get; set; }

        [JsonProperty("pricechecker_enabled")]
        public bool PriceCheckerEnabled { get; set; }

        /// <summary>
        /// Read through EnumMemberJsonConverter rather than default enum handling, so that
        /// converter decides how the JSON text maps to AudienceType. Unlike MaintenanceStatus, this
        /// property is not nullable.
        /// </summary>
        [JsonProperty("pricechecker_audience")]
        [JsonConverter(typeof(EnumMemberJsonConverter<AudienceType>))]
        public AudienceType PricecheckerAudience { get; set; }

        [JsonProperty("pricechecker_mw_events_enabled")]
        public bool PriceCheckerMWEventsEnabled { get; set; }

        [JsonProperty("gift_cards_enabled")]
        public bool GiftCardsEnabled { get; set; }

        [JsonProperty("chat_enabled")]
        public bool IsChatEnabled { get; set; }
    }
}
