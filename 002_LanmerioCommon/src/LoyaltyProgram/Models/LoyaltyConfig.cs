/*
 * Loyalty settings read from JSON with Newtonsoft. Each property maps to the snake_case key in its
 * JsonProperty attribute, so a property can be renamed freely but a key cannot. A key that is
 * absent from the JSON leaves its property at the default: false for the switches and null for the
 * texts.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Models
{
    /// <summary>
    /// Loyalty section of the app settings: feature switches and the texts shown when they are off.
    /// </summary>
    public class LoyaltyConfig
    {
        /// <summary>
        /// The property name drops the word balance that the key carries.
        /// </summary>
        [JsonProperty("e_points_balance_enabled")]
        public bool EPointsBalanceEnabled { get; set; }

        [JsonProperty("connection_error_image")]
        public string ConnectionErrorImage { get; set; }

        [JsonProperty("connection_error_text")]
        public string ConnectionErrorText { get; set; }

        [JsonProperty("points_transfer_to_user_enabled")]
        public bool IsPointsTransferToUserEnabled { get; set; }

        [JsonProperty("points_transfer_to_fund_enabled")]
        public bool IsPointsTransferToLanmerioFundEnabled { get; set; }

        [JsonProperty("points_transfer_disabled_message")]
        public string PointsTransferDisabledMessage { get; set; }

        /// <summary>
        /// This key has users in the plural, while the key of the to-user switch has user in the
        /// singular.
        /// </summary>
        [JsonProperty("points_transfer_to_users_disabled_message")]
        public string PointsTransferToUsersDisabledMessage { get; set; }

        [JsonProperty("points_transfer_to_fund_disabled_message")]
        public string PointsTransferToLanmerioFundDisabledMessage { get; set; }

        [JsonProperty("social_status_confirmed_text")]
        public string SocialStatusConfirmedText { get; set; }

        [JsonProperty("social_status_unconfirmed_text")]
        public string SocialStatusUnconfirmedText { get; set; }
    }
}
