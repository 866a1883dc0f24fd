/*
 * Maps play types to their wire strings. Popup is serialized as curtain, not as its own name.
 */
using System.Runtime.Serialization;

namespace Lanmerio.Common.NewYearGame;

public enum NewYearGamePlayType
{
    [EnumMember(Value = "banner")]
    Banner,

    [EnumMember(Value = "curtain")]
    Popup,

    [EnumMember(Value = "bubble")]
    Bubble
}
