/*
 * Reference lists for subscriptions: subscription types come from "subscribes" and communication
 * types from "communication_types".
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class SubscriptionsListDto
{
    [JsonProperty("subscribes")]
    public List<SubscriptionTypeDto> SubscriptionTypes { get; set; }

    [JsonProperty("communication_types")]
    public List<SubscriptionCommunicationDto> SubscriptionCommunicationTypes { get; set; }
}
