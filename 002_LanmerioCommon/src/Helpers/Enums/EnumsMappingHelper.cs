using System;

namespace Lanmerio.Common.Helpers.Enums;

public static class EnumsMappingHelper
{
    /// <summary>
    /// Reads a backend status string as an enum member by name, ignoring case and underscores
    /// ("not_rollout" reads as NotRollout); a missing or unknown value gives defaultValue.
    /// </summary>
    public static T GetMappedValue<T>(string value, T defaultValue) where T : struct, Enum
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return defaultValue;
        }

        return Enum.TryParse(value.Replace("_", string.Empty), true, out T result) && Enum.IsDefined(typeof(T), result)
            ? result
            : defaultValue;
    }
}
