/*
 * Holds the list of cancellation reasons returned under the possible_reasons_for_cancellation key;
 * the class is sealed, so it cannot be extended.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Orders.Dto;

public sealed class PossibleOrderCancellationReasonsDto
{
    [JsonProperty("possible_reasons_for_cancellation")]
    public List<CancellationReasonDto> Reasons { get; set; }
}
