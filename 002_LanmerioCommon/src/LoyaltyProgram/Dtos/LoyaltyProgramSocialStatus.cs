/*
 * Reads a social-status check: a code, a boolean result and optional segments, each with its own
 * code and numeric id.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class LoyaltyProgramSocialStatusResponseDto
    {
        /// <summary>
        /// Starts as an empty string, but an explicit JSON null still sets it to null.
        /// </summary>
        [JsonProperty("code")] public string? Code { get; set; } = string.Empty;

        [JsonProperty("value")] public bool Value { get; set; }

        [JsonProperty("segments", Required = Required.Default)]
        public LoyaltyProgramSocialStatusSegmentDto[]? Segments { get; set; }
    }

    public class LoyaltyProgramSocialStatusSegmentDto
    {
        [JsonProperty("code")] public string Code { get; set; } = string.Empty;

        [JsonProperty("id")] public int Id { get; set; }
    }
}
