/*
 * Lists the game message actions. Where serialization honours EnumMember, each value is written as
 * the given string instead of the member name; for example, WriteClipboard becomes
 * write-clipboard.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Lanmerio.Common.NewYearGame;

public enum NewYearGameActionType
{
    [EnumMember(Value = "ready")]
    Ready,

    [EnumMember(Value = "userData")]
    UserData,

    [EnumMember(Value = "pause")]
    Pause,

    [EnumMember(Value = "close")]
    Close,

    [EnumMember(Value = "back")]
    Back,

    [EnumMember(Value = "write-clipboard")]
    WriteClipboard
}
