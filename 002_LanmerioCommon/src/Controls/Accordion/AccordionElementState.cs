using System.Runtime.Serialization;

namespace Lanmerio.Common.Controls.Accordion;

/// <summary>
/// State of one expandable checkout block. The accordion view shows the child whose id ends with
/// "_" + the member's EnumMember value.
/// </summary>
public enum AccordionElementState
{
    [EnumMember(Value = "gone")]
    Gone,

    [EnumMember(Value = "inactive")]
    Inactive,

    [EnumMember(Value = "active")]
    Active,

    [EnumMember(Value = "expanded")]
    Expanded,

    [EnumMember(Value = "disabled")]
    Disabled,

    [EnumMember(Value = "nocomarch")]
    NoComarch,

    [EnumMember(Value = "nopoints")]
    NoPoints
}
