using System.Runtime.Serialization;

namespace Lanmerio.Common.Ecom.Search;

/// <summary>
/// Kind of a search filter; Checkbox and MultiCheckbox are other names of Check and MultiCheck.
/// </summary>
public enum SearchFilterType
{
    [EnumMember(Value = "range")]
    Range,

    [EnumMember(Value = "check")]
    Check,

    [EnumMember(Value = "multi_check")]
    MultiCheck,

    [EnumMember(Value = "radio")]
    Radio,

    Checkbox = Check,
    MultiCheckbox = MultiCheck
}
