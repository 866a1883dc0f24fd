/*
 * Maps play positions to their wire strings: Home to main and Loyalty to loylcard.
 */
namespace Lanmerio.Common.NewYearGame;

using System.Runtime.Serialization;

public enum NewYearGamePlayPosition
{
    [EnumMember(Value = "main")]
    Home,

    [EnumMember(Value = "loylcard")]
    Loyalty
}
