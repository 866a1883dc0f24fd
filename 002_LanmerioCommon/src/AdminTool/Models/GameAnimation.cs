/*
 * Describes one animated game popup as the admin tool sends it. Both positions are read through
 * EnumMemberJsonConverter. The close button and close animation each have an enabled flag beside
 * their URL.
 */
using Lanmerio.Common.Common;
using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool.Models
{
    /// <summary>
    /// One animated game popup: the animation, where it sits, and its optional close button with
    /// its own close animation.
    /// </summary>
    public class GameAnimation
    {
        [JsonProperty("animation_url")]
        public string AnimationUrl { get; set; }

        /// <summary>
        /// The converter maps the JSON text to GameAnimationPosition; CloseButtonPosition uses the
        /// same kind of converter for its own enum.
        /// </summary>
        [JsonProperty("position")]
        [JsonConverter(typeof(EnumMemberJsonConverter<GameAnimationPosition>))]
        public GameAnimationPosition Position { get; set; }

        [JsonProperty("close_button_enabled")]
        public bool CloseButtonEnabled { get; set; }

        [JsonProperty("close_button_image_url")]
        public string CloseButtonImageUrl { get; set; }

        [JsonProperty("close_button_position")]
        [JsonConverter(typeof(EnumMemberJsonConverter<GameAnimationClosePosition>))]
        public GameAnimationClosePosition CloseButtonPosition { get; set; }

        /// <summary>
        /// Plain ints, with no unit or range check in this type; an absent key gives 0.
        /// </summary>
        [JsonProperty("close_button_vertical_offset")]
        public int CloseButtonVerticalOffset { get; set; }

        [JsonProperty("close_button_horizontal_offset")]
        public int CloseButtonHorizontalOffset { get; set; }

        [JsonProperty("close_animation_enabled")]
        public bool CloseAnimationEnabled { get; set; }

        [JsonProperty("close_animation_url")]
        public string CloseAnimationUrl { get; set; }
    }
}
