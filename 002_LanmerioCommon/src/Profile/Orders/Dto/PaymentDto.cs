/*
 * Carries a single payment's method, read from the payment_method key as a PaymentMethod enum.
 */
using Lanmerio.Common.Profile.Orders.Enums;
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Orders.Dto;

public class PaymentDto
{
    [JsonProperty("payment_method")]
    public PaymentMethod PaymentMethod { get; set; }
}
