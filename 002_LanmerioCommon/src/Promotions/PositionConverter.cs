using System;
using System.Linq;
using System.Runtime.Serialization;
using Lanmerio.Common.AdminTool.DTO;

namespace Lanmerio.Common.Promotions;

/// <summary>
/// Reads a promotion position from its wire name (the EnumMember value, e.g. "second_slider");
/// an unknown or empty name gives PromotionPosition.Unknown.
/// </summary>
public static class PositionConverter
{
    public static PromotionPosition FromStringToPromotionPosition(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return PromotionPosition.Unknown;
        }

        foreach (var field in typeof(PromotionPosition).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
        {
            var name = field.GetCustomAttributes(typeof(EnumMemberAttribute), false)
                .Cast<EnumMemberAttribute>()
                .FirstOrDefault()?.Value ?? field.Name;
            if (string.Equals(name, value, StringComparison.OrdinalIgnoreCase))
            {
                return (PromotionPosition)field.GetValue(null);
            }
        }

        return PromotionPosition.Unknown;
    }
}
