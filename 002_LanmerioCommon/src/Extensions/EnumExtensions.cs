/*
 * Reads metadata attached to enum members through reflection: the DescriptionAttribute text or the
 * EnumMemberAttribute value.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Lanmerio.Common.Extensions;

public static class EnumExtensions
{
    /// <summary>
    /// Get code from enum
    /// </summary>
    public static string GetDescription<T>(this T source) where T : Enum
    {
        // ToString gives the member name; an undefined number or a combined flags value matches no
        // field and throws.
        var fi = source.GetType().GetField(source.ToString()) ?? 
                 throw new ArgumentException($"field {source} isn't found", nameof(source));
        
        var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
        if (attributes == null || attributes.Length == 0)
        {
            return source.ToString();
        }
        return attributes[0].Description;
    }

    public static string GetEnumMemberValue<T>(this T value) where T : Enum
    {
        var memberInfo = typeof(T).GetTypeInfo().DeclaredMembers.SingleOrDefault(x => x.Name == value.ToString());
        // Undefined values and members without EnumMember both return null rather than throwing.
        if (memberInfo == null) return null;
            
        return memberInfo.GetCustomAttribute<EnumMemberAttribute>(false)?.Value;
    }
}
