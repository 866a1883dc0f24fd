// Stand-in for the Android host (Mono.Android): java.util.Locale, over CultureInfo.
using System.Globalization;
using Android.Runtime;

namespace Java.Util
{
    [Register("java/util/Locale")]
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language) => Language = language;

        public Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        /// <summary>
        /// Java's default locale carries the country too; here only the language.
        /// </summary>
        public static Locale Default => new Locale(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);

        public string Language { get; }

        public string Country { get; } = string.Empty;

        public override string ToString() => string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;
    }
}
