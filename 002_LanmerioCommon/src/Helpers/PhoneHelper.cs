using System.Linq;

namespace Lanmerio.Common.Helpers
{
    public static class PhoneHelper
    {
        /// <summary>
        /// Brings a Russian number to the "+7XXXXXXXXXX" form: "8 (912) 345-67-89" and "9123456789"
        /// give "+79123456789". A number that does not fit is returned as it is.
        /// </summary>
        public static string TryFix(string phone)
        {
            var digits = LocalDigits(phone);
            return digits == null ? phone : "+7" + digits;
        }

        /// <summary>
        /// "+79123456789" gives "+7 (912) 345-67-89". A number that does not fit is returned as it is.
        /// </summary>
        public static string FormatPhone(string phone)
        {
            var digits = LocalDigits(phone);
            return digits == null
                ? phone
                : $"+7 ({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6, 2)}-{digits.Substring(8, 2)}";
        }

        /// <summary>
        /// The ten digits after the country code, or null.
        /// </summary>
        private static string LocalDigits(string phone)
        {
            if (string.IsNullOrEmpty(phone))
            {
                return null;
            }

            var digits = new string(phone.Where(char.IsDigit).ToArray());
            if (digits.Length == 11 && (digits[0] == '7' || digits[0] == '8'))
            {
                digits = digits.Substring(1);
            }

            return digits.Length == 10 ? digits : null;
        }
    }
}
