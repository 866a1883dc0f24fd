using System.Runtime.Serialization;

namespace Lanmerio.Common.InfoPages;

/// <summary>
/// Which FAQ to load: the common one, the employees' one or the loyalty programme's.
/// </summary>
public enum FAQType
{
    [EnumMember(Value = "default")]
    Default,
    [EnumMember(Value = "employees")]
    Employees,
    [EnumMember(Value = "loyalty")]
    Loyalty
}
