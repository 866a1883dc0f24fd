/*
 * Filter kinds, where EnumMember sets the wire strings; for example, MultiCheck is sent as
 * multi_check.
 */
using System.Runtime.Serialization;

namespace Lanmerio.Common.Ecom.ProducModels.Filters;

public enum ProductFilterType
{
    [EnumMember(Value = "range")]
    Range,

    [EnumMember(Value = "check")]
    Check,

    [EnumMember(Value = "multi_check")]
    MultiCheck,

    [EnumMember(Value = "radio")]
    Radio,
}
