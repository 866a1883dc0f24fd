using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanmerio.Common.Helpers;

public static class EnumHelper
{
    /// <summary>
    /// Every member of the enum, in declaration order.
    /// </summary>
    public static List<T> GetEnumList<T>() where T : struct, Enum
    {
        return Enum.GetValues(typeof(T)).Cast<T>().ToList();
    }
}
