/*
 * Result of a cancellation read from JSON: an order id that may be absent, the reason text, the
 * new status as text and a refund flag.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Orders.Dto;

public sealed class OrderCancellationResponseDto
{
    [JsonProperty ("order_id", Required = Required.Default)]
    public int? OrderId { get; set; }
    [JsonProperty ("cancellation_reason")]
    public string CancellationReason { get; set; }
    [JsonProperty ("new_status")]
    public string NewStatus { get; set; }
    [JsonProperty ("refund")]
    public bool GotRefund { get; set; }
}
