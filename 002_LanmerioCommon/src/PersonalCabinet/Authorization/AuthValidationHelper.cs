/*
 * Static validation rules for authorization and profile input: names, date of birth, e-mail, phone
 * and passwords. Most are extension methods on string, and view models read them from computed
 * properties such as IsEmailValid. Each regex call passes a 60-second match timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet.DomainModels;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

public static class AuthValidationHelper
{
    public const int InputMaxLength = 30;

    /// <summary>
    /// The (?!.{65}) lookahead rejects input of 65 characters or more. The part before @ allows
    /// letters, digits and _ - . +. The domain is lowercase only, with segments joined by a dot or
    /// by one or two of _ and -, and it must end in a dot and at least two lowercase letters.
    /// </summary>
    private static readonly string _emailPattern = "^(?!.{65})([abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0-9_\\-.+]+)@([a-z0-9]+)((([.]|[_-]{1,2})[a-z0-9]+)*)\\.([a-z]{2,})$";

    /// <summary>
    /// Four character-class checks: upper case, lower case, digit, and symbol or punctuation.
    /// IsValidNewPassword requires at least three of them to pass.
    /// </summary>
    private static List<Func<string, bool>> _passwordRules = new()
    {
        pw => pw.Any(char.IsUpper),
        pw => pw.Any(char.IsLower),
        pw => pw.Any(char.IsDigit),
        pw => pw.Any(c => char.IsSymbol(c) || char.IsPunctuation(c))
    };

    public static bool IsValidFirstName(this string value) => ValidateName(value);
    
    public static bool IsValidLastName(this string value) => ValidateName(value);

    public static bool IsValidDateOfBirth(DateTime? value)
    {
        // Requires a value strictly earlier than the date YearsAgo(18) returns for today; null is
        // invalid.
        return value != null && value < DateTime.Now.Date.YearsAgo(18);
    }

    public static bool IsValidEmail(this string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return false;

        if (Regex.Match(value, _emailPattern, RegexOptions.None, TimeSpan.FromSeconds(60)).Success)
            return true;

        return value?[^1] == ' ' &&
            Regex.Match(value[..^1], _emailPattern, RegexOptions.None, TimeSpan.FromSeconds(60)).Success;
    }

    public static bool IsValidPhone(this string phone)
    {
        // Non-digits are stripped before counting, so "+7 (912) 345-67-89" becomes 79123456789,
        // which has 11 digits and is valid.
        var digitsOnlyPhone = Regex.Replace(phone ?? "", "[^0-9]", "", RegexOptions.None, TimeSpan.FromSeconds(60));
        return !string.IsNullOrWhiteSpace(phone) && digitsOnlyPhone.Length == 11;
    }

    public static bool IsValidGender(Gender value)
    {
        return true;
    }

    public static bool IsValidPassword(string passwordText) => passwordText?.Length >= 1;
    
    /// <summary>
    /// For example, "abcdefg1!" has 9 characters and passes three rules (lower case, digit,
    /// punctuation), so it is valid; "abcdefgh" passes only one rule and fails.
    /// </summary>
    public static bool IsValidNewPassword(string passwordText) =>
        passwordText?.Length >= 8 && _passwordRules.Count(isValid => isValid(passwordText)) >= 3;
    
    private static bool ValidateName(string value)
    {
        // Names must be non-blank, at most InputMaxLength (30) characters, and pass the character
        // rules in IsNameCorrect.
        return !string.IsNullOrWhiteSpace(value) && value.Length >= 1 && value.Length <= InputMaxLength && IsNameCorrect(value);
    }

    private static bool IsNameCorrect(string name)
    {
        for (var i = 0; i < name.Length; i++)
        {
            switch (name[i])
            {
                // A hyphen needs a letter on both sides, so "Anna-Maria" passes while "-Anna" and
                // "Anna--Maria" fail.
                case '-':
                {
                    if (IsBetweenLetters(i, name))
                        continue;
                    return false;
                }
                // A space is allowed between letters, or as the last character after a letter.
                // "Anna " passes, but in "Anna  " the first space is neither between letters nor
                // last, so it fails.
                case ' ':
                {
                    if (IsBetweenLetters(i, name) || IsInTheEnd(i, name))
                        continue;
                    return false;
                }
            }

            // Every other character must be a letter, so digits and apostrophes make the name
            // invalid.
            if (!char.IsLetter(name[i]))
                return false;
        }

        return true;
    }

    private static bool IsBetweenLetters(int indexToCheck, string source)
    {
        return indexToCheck > 0 
           && indexToCheck < source.Length - 1
           && char.IsLetter(source[indexToCheck - 1]) 
           && char.IsLetter(source[indexToCheck + 1]);
    }
    
    private static bool IsInTheEnd(int indexToCheck, string source)
    {
        // True only for the final index when a letter precedes it; the bound check is implied by
        // the last condition.
        return indexToCheck > 0 
               && indexToCheck <= source.Length - 1
               && char.IsLetter(source[indexToCheck - 1]) 
               && source.Length - 1 == indexToCheck;
    }
}
