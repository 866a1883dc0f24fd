using System.Runtime.Serialization;

namespace Lanmerio.Common.InfoPages;

/// <summary>
/// Section of the profile screen an info page is listed in.
/// </summary>
public enum InfoPagePosition
{
    [EnumMember(Value = "documents")]
    Documents,
    [EnumMember(Value = "payment_delivery")]
    PaymentDelivery,
    [EnumMember(Value = "refund_exchange")]
    RefundExchange
}
