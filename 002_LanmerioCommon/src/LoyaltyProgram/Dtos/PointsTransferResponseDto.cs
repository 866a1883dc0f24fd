/*
 * Reads a points transfer result, with separate "Msg" and "message" keys and an integer "Error"
 * field.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class PointsTransferResponseDto
    {
        [JsonProperty("Msg")] public string Msg { get; set; }
        [JsonProperty("message")] public string Message { get; set; }
        [JsonProperty("Error")] public int Error { get; set; }
    }
}
