/*
 * Where a tooltip points, covering both app elements and screen positions. The first eight values
 * carry EnumMember strings with spaces and capitals as their serialized names; for example,
 * PriceChecker is written as Pricechecker.
 */
using System.Runtime.Serialization;

namespace Lanmerio.Common.Tooltips;

public enum TooltipTargetType 
{
    [EnumMember(Value = "None")]
    None,

    [EnumMember(Value = "Loyalty card")]
    LoyaltyCard,

    [EnumMember(Value = "QR code button")]
    QrCodeButton,

    [EnumMember(Value = "Points")]
    Points,

    [EnumMember(Value = "Express points")]
    ExpressPoints,

    [EnumMember(Value = "Marks")]
    Marks,

    [EnumMember(Value = "Details")]
    Details,

    [EnumMember(Value = "Pricechecker")]
    PriceChecker,
    /// <summary>
    /// From here on, no value has an EnumMember string.
    /// </summary>
    Card,
    MappingButton,
    OrderCard,
    Search,
    ReceiveMethod,
    SeasonOffers,
    RepeatOrder,
    Top,
    Bottom,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight
}
