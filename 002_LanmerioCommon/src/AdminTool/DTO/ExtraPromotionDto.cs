/*
 * Carries a popup promotion in the admin tool's JSON shape, with its dates as nullable unix
 * timestamps and its enums read by EnumMemberJsonConverter. PromotionMapper turns it into an
 * ExtraPromotion.
 */
using Lanmerio.Common.AdminTool.Enums;
using Lanmerio.Common.Common;
using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool.DTO
{
    /// <summary>
    /// Extra promotion as the admin tool sends it; dates are unix timestamps.
    /// </summary>
    public class ExtraPromotionDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("picture")]
        public string Picture { get; set; }

        /// <summary>
        /// Nullable, so an absent date stays null here; the mapper replaces null with 0 before
        /// converting.
        /// </summary>
        [JsonProperty("begins_on")]
        public long? BeginsOn { get; set; }

        [JsonProperty("ends_on")]
        public long? EndsOn { get; set; }

        [JsonProperty("location")]
        [JsonConverter(typeof(EnumMemberJsonConverter<ExtraPromotionLocation>))]
        public ExtraPromotionLocation Location { get; set; }

        /// <summary>
        /// LocationId and RegionId stay null when absent.
        /// </summary>
        [JsonProperty("location_id")]
        public long? LocationId { get; set; }

        [JsonProperty("transition")]
        [JsonConverter(typeof(EnumMemberJsonConverter<ExtraPromotionTransition>))]
        public ExtraPromotionTransition Transition { get; set; }

        [JsonProperty("transition_code")]
        public string TransitionCode { get; set; }

        [JsonProperty("region_id")]
        public long? RegionId { get; set; }
    }
}
