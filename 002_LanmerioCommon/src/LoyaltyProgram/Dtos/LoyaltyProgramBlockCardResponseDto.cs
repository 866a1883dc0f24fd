/*
 * Reads the result of a card block call: an integer error field and a message under the "Msg" key.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class LoyaltyProgramBlockCardResponseDto
    {
        [JsonProperty("error")] public int Error { get; set; }
        [JsonProperty("Msg")] public string Message { get; set; }
    }
}
