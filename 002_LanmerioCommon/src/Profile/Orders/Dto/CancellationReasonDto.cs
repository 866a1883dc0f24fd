/*
 * Holds one cancellation reason read from JSON: its id, its text, and whether the user must add a
 * comment when choosing it.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Orders.Dto;

public sealed class CancellationReasonDto
{
    [JsonProperty ("cancellation_reason_id", Required = Required.Default)]
    public int Id { get; set; }
    [JsonProperty ("cancellation_reason")]
    public string Reason { get; set; }
    [JsonProperty("obligatory_of_comment")]
    public bool IsCommentaryObligatory { get; set; }
}
