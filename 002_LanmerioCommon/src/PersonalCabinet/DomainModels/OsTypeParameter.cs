/*
 * Client OS names; EnumMember sets each member's serialized text.
 */
using System.Runtime.Serialization;

namespace Lanmerio.Common.PersonalCabinet.DomainModels;

public enum OsTypeParameter
{
    [EnumMember(Value = "Android")]
    Android,
    [EnumMember(Value = "iOS")]
    iOS,
}
