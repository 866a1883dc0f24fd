/*
 * Icon kind for a tooltip title. The first five values have EnumMember strings, while values from
 * Rocket on have none.
 */
using System.Runtime.Serialization;

namespace Lanmerio.Common.Tooltips;

public enum TooltipTitleIconType
{
    [EnumMember(Value = "None")]
    None,

    [EnumMember(Value = "Points")]
    Points,

    [EnumMember(Value = "Express points")]
    ExpressPoints,

    [EnumMember(Value = "Marks")]
    Marks,

    [EnumMember(Value = "Staff bird")]
    StaffBird,
    Rocket,
    Noamron,
    Superhero,
    Map
}
