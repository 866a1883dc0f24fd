using System.Linq;

namespace Lanmerio.Android.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// The card number in a scanned code: its digits, in order.
    /// </summary>
    public static string ExtractCardNumber(this string scannedText)
    {
        return new string(scannedText.Where(char.IsDigit).ToArray());
    }
}
