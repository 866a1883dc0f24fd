/*
 * Bank card schemes. The first eleven members set an EnumMember value equal to their own name; the
 * last five carry none. UNKN is zero, the default value.
 */
using System.Runtime.Serialization;

namespace Lanmerio.Common.Profile.UserCards;

public enum CardSchemeType
{
    [EnumMember(Value = "UNKN")]
    UNKN,

    [EnumMember(Value = "VISA")]
    VISA,

    [EnumMember(Value = "PLUS")]
    PLUS,

    [EnumMember(Value = "MCRD")]
    MCRD,

    [EnumMember(Value = "ECRD")]
    ECRD,

    [EnumMember(Value = "CIRR")]
    CIRR,

    [EnumMember(Value = "MAES")]
    MAES,

    [EnumMember(Value = "CIMA")]
    CIMA,

    [EnumMember(Value = "MIRC")]
    MIRC,

    [EnumMember(Value = "ACAP")]
    ACAP,

    [EnumMember(Value = "ACGC")]
    ACGC,

    /// <summary>
    /// From here on, members carry no EnumMember value.
    /// </summary>
    MastercardElectron,

    MirPay,

    Mir2,

    Mir3,

    Mir4
}
