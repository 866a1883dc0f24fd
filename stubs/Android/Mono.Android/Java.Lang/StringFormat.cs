// Stand-in for the Android host (Mono.Android): Java's String.format, as Resources.GetString(id, args)
// uses it (%s, %d, %1$s ...).
using System.Text.RegularExpressions;

namespace Java.Lang
{
    internal static class StringFormat
    {
        private static readonly Regex Specifier = new Regex(@"%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.\d+)?([sdfx%])");

        public static string Format(string format, Object[] args)
        {
            var next = 0;
            return Specifier.Replace(format, match =>
            {
                if (match.Groups[2].Value == "%")
                    return "%";
                var index = match.Groups[1].Success ? int.Parse(match.Groups[1].Value) - 1 : next++;
                return args != null && index < args.Length ? args[index]?.ToString() : match.Value;
            });
        }
    }
}
