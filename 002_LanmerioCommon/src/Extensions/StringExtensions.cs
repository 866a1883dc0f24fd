using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Lanmerio.Common.Helpers;

namespace Lanmerio.Common.Extensions;

public static class StringExtensions
{
    public static bool EqualsIgnoreCase(this string value, string other)
    {
        return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
    }

    public static bool ContainsIgnoreCase(this string value, string part, StringComparison comparison = StringComparison.OrdinalIgnoreCase)
    {
        return value != null && part != null && value.Contains(part, comparison);
    }

    public static string FirstCharToUpper(this string value)
    {
        return string.IsNullOrEmpty(value) ? value : char.ToUpper(value[0]) + value.Substring(1);
    }

    /// <summary>
    /// The enum value whose [EnumMember] value or name equals the text (case ignored), else default.
    /// </summary>
    public static T ToEnum<T>(this string value) where T : Enum
    {
        foreach (var field in typeof(T).GetFields().Where(f => f.IsLiteral))
        {
            var enumMember = field.GetCustomAttributes(typeof(EnumMemberAttribute), false).OfType<EnumMemberAttribute>().FirstOrDefault();
            if (string.Equals(enumMember?.Value, value, StringComparison.OrdinalIgnoreCase)
                || string.Equals(field.Name, value, StringComparison.OrdinalIgnoreCase))
            {
                return (T)field.GetValue(null);
            }
        }

        return default;
    }

    public static string RemoveOddWhiteSpaceInTheEndIfExists(this string value)
    {
        return value?.TrimEnd();
    }

    /// <summary>
    /// The numeric product id, or 0 when the text is not one.
    /// </summary>
    public static long TryGetProductId(this string value)
    {
        return long.TryParse(value, out var id) ? id : 0;
    }

    /// <summary>
    /// Puts the separator between each group of the given size, counted from the end:
    /// "1234567".InsertMultiple(3, " ") gives "1 234 567".
    /// </summary>
    public static string InsertMultiple(this string value, int groupSize, string separator)
    {
        var builder = new StringBuilder(value);
        for (var i = value.Length - groupSize; i > 0; i -= groupSize)
        {
            builder.Insert(i, separator);
        }

        return builder.ToString();
    }

    /// <summary>
    /// "+79123456789" gives "+7 (912) 345-67-89".
    /// </summary>
    public static string FormatPhone(this string phone)
    {
        return PhoneHelper.FormatPhone(phone);
    }

    /// <summary>
    /// The card number in groups of four digits: "1234567890123" gives "1234 5678 9012 3".
    /// </summary>
    public static string GetCardNumberFormatted(this string cardNumber)
    {
        var digits = cardNumber.Replace(" ", string.Empty);
        var builder = new StringBuilder();
        for (var i = 0; i < digits.Length; i += 4)
        {
            if (i > 0)
            {
                builder.Append(' ');
            }

            builder.Append(digits, i, Math.Min(4, digits.Length - i));
        }

        return builder.ToString();
    }

    /// <summary>
    /// A substring whose start and length are kept inside the text, so it never throws.
    /// </summary>
    public static string SubstringSafe(this string value, int startIndex, int length)
    {
        startIndex = Math.Clamp(startIndex, 0, value.Length);
        length = Math.Clamp(length, 0, value.Length - startIndex);
        return value.Substring(startIndex, length);
    }

    /// <summary>
    /// The text between the first <paramref name="from"/> and the next <paramref name="to"/> after it;
    /// empty when either marker is missing.
    /// </summary>
    public static string Substring(this string value, string from, string to)
    {
        var start = value.IndexOf(from, StringComparison.Ordinal);
        if (start < 0)
        {
            return string.Empty;
        }

        start += from.Length;
        var end = value.IndexOf(to, start, StringComparison.Ordinal);
        return end < 0 ? string.Empty : value.Substring(start, end - start);
    }

    /// <summary>
    /// "79123456789" gives "7 (912) 345-67-89", with addPlus "+7 (912) 345-67-89"; short8 gives the
    /// digits alone ("79123456789"). A number that is not a Russian one is returned as it is.
    /// </summary>
    public static string GetPhoneNumberFormatted(this string phone, bool addPlus = false, bool short8 = false)
    {
        var fixedPhone = PhoneHelper.TryFix(phone);
        if (fixedPhone == null || fixedPhone.Length != 12 || !fixedPhone.Skip(1).All(char.IsDigit))
        {
            return phone;
        }

        var digits = fixedPhone.Substring(1);
        var formatted = short8
            ? digits
            : $"7 ({digits.Substring(1, 3)}) {digits.Substring(4, 3)}-{digits.Substring(7, 2)}-{digits.Substring(9, 2)}";
        return addPlus ? "+" + formatted : formatted;
    }

    /// <summary>
    /// Whether two phone numbers are the same number, whatever their formatting ("8 912 ..." and "+7912...").
    /// </summary>
    public static bool ComparePhoneNumbers(this string phone, string other)
    {
        return PhoneHelper.TryFix(phone) == PhoneHelper.TryFix(other);
    }

    /// <summary>
    /// Whether the text is a loyalty card number: 13 digits.
    /// </summary>
    public static bool IsCardNumberFormat(this string value)
    {
        return value != null && value.Length == 13 && value.All(char.IsDigit);
    }
}
