/*
 * Chooses among three noun forms by the last two digits of a number. Every overload widens or
 * truncates its number to long and ends in the long version; the array overloads take the forms by
 * position.
 */
using System;

namespace Lanmerio.Common.Helpers
{
    /// <summary>
    /// Picks the Russian form of a word for a number: 1 товар, 2 товара, 5 товаров, 11 товаров, 21 товар.
    /// </summary>
    public static class GrammarHelper
    {
        public static string DeclineNoun(this long number, string one, string few, string many)
        {
            // Math.Abs makes negatives use the same forms: -21 is read as 21 and gives one. The %
            // 100 keeps the last two digits, so 112 gives 12.
            var n = Math.Abs(number) % 100;
            // 11 to 14 always take the many form, whatever their last digit, so 112 gives many
            // although it ends in 2.
            if (n >= 11 && n <= 14)
            {
                return many;
            }

            // Otherwise the last digit decides: 1 gives one (21, 101), 2 to 4 give few (22, 104),
            // and 0 or 5 to 9 give many (20, 105).
            switch (n % 10)
            {
                case 1:
                    return one;
                case 2:
                case 3:
                case 4:
                    return few;
                default:
                    return many;
            }
        }

        public static string DeclineNoun(this int number, string one, string few, string many) =>
            DeclineNoun((long)number, one, few, many);

        /// <summary>
        /// Fractions are truncated toward zero before the form is chosen: 2.5 counts as 2 and gives
        /// few, and -1.7 counts as -1 and gives one.
        /// </summary>
        public static string DeclineNoun(this decimal number, string one, string few, string many) =>
            DeclineNoun((long)Math.Truncate(number), one, few, many);

        public static string DeclineNoun(this double number, string one, string few, string many) =>
            DeclineNoun((long)Math.Truncate(number), one, few, many);

        /// <summary>
        /// The forms in the order one, few, many.
        /// </summary>
        public static string DeclineNoun(this long number, string[] forms) => DeclineNoun(number, forms[0], forms[1], forms[2]);

        /// <summary>
        /// forms needs at least three items in the order one, few, many; a shorter array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string DeclineNoun(this int number, string[] forms) => DeclineNoun(number, forms[0], forms[1], forms[2]);

        public static string DeclineNoun(this decimal number, string[] forms) => DeclineNoun(number, forms[0], forms[1], forms[2]);

        public static string DeclineNoun(this double number, string[] forms) => DeclineNoun(number, forms[0], forms[1], forms[2]);
    }
}
