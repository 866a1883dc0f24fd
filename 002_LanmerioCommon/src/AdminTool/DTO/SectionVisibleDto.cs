/*
 * Carries the visibility settings of the stamps section. Start and end dates are plain DateTime
 * values, and two audience flags are nullable.
 */
using System;
using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool.DTO
{
    /// <summary>
    /// Whether and for whom the stamps section is shown.
    /// </summary>
    public class SectionVisibleDto
    {
        [JsonProperty("active")]
        public bool Active { get; set; }

        [JsonProperty("segment_code")]
        public string SegmentCode { get; set; }

        /// <summary>
        /// Nullable, so an absent flag reads as null, distinct from an explicit false.
        /// </summary>
        [JsonProperty("is_for_employees")]
        public bool? IsForEmployees { get; set; }

        [JsonProperty("is_for_segment")]
        public bool? IsForSegment { get; set; }

        [JsonProperty("start_date")]
        public DateTime StartDate { get; set; }

        [JsonProperty("end_date")]
        public DateTime EndDate { get; set; }

        [JsonProperty("show_stamps_at_home_screen")]
        public bool ShowStampsAtHomeScreen { get; set; }

        [JsonProperty("show_stamps_in_history")]
        public bool ShowStampsInHistory { get; set; }

        [JsonProperty("allow_stamps_transfer")]
        public bool AllowStampsTransfer { get; set; }
    }
}
