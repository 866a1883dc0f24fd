/*
 * Carries a promotion in the admin tool's JSON shape, read by Newtonsoft.Json. Kind goes through
 * EnumMemberJsonConverter, and each position goes through PositionSingleJsonConverter.
 * PromotionMapper.ToModel copies every field into a Promotion and keeps the dates as nullable
 * timestamps.
 */
using System.Collections.Generic;
using Lanmerio.Common.Common;
using Lanmerio.Common.Deeplinks;
using Lanmerio.Common.Promotions;
using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool.DTO
{
    /// <summary>
    /// Promotion (banner or offer) as the admin tool sends it; dates are unix timestamps.
    /// GimaId is filled in by the repository for product deeplinks.
    /// </summary>
    public class PromotionDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("picture")]
        public string Picture { get; set; }

        [JsonProperty("begins_on")]
        public long? BeginsOn { get; set; }

        [JsonProperty("ends_on")]
        public long? EndsOn { get; set; }

        [JsonProperty("category_code")]
        public string CategoryCode { get; set; }

        [JsonProperty("category_title")]
        public string CategoryTitle { get; set; }

        [JsonProperty("category_description")]
        public string CategoryDescription { get; set; }

        [JsonProperty("category_link_text")]
        public string CategoryLinkText { get; set; }

        [JsonProperty("category_link")]
        public string CategoryLink { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("kind")]
        [JsonConverter(typeof(EnumMemberJsonConverter<PromotionKind>))]
        public PromotionKind Kind { get; set; }

        /// <summary>
        /// Nullable, so a promotion without a deeplink keeps null rather than the enum's zero
        /// member.
        /// </summary>
        [JsonProperty("deeplink")]
        public DeeplinkType? Deeplink { get; set; }

        [JsonProperty("deeplink_id")]
        public string DeeplinkId { get; set; }

        /// <summary>
        /// ItemConverterType applies PositionSingleJsonConverter to each element of the positions
        /// array, not to the list as a whole. The list stays null when the key is absent.
        /// </summary>
        [JsonProperty("positions", ItemConverterType = typeof(PositionSingleJsonConverter))]
        public List<PromotionPosition> Positions { get; set; }

        /// <summary>
        /// JsonIgnore keeps this property out of both reading and writing, so it is null until code
        /// sets it. PromotionMapper passes an empty string in its place when it is still null.
        /// </summary>
        [JsonIgnore]
        public string GimaId { get; set; }
    }
}
