/*
 * Immutable request body for cancelling an order: the chosen reason id and an optional comment,
 * which stays null when omitted.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Orders.Dto;

public sealed class OrderCancellationRequestDto
{
    public OrderCancellationRequestDto(int id, string comment = null)
    {
        Id = id;
        Comment = comment;
    }
    
    [JsonProperty("cancellation_reason_id")]
    public int Id { get; }
    [JsonProperty("comment")]
    public string Comment { get; }
}
