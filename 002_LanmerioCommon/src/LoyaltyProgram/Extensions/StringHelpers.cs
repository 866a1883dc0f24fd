/*
 * Formats money amounts and picks Russian word forms for points and stamps by count. Money uses
 * one shared clone of the invariant number format, which is set on every call to space grouping
 * and comma decimals. The ruble sign is added only for purchases and orders. The word helpers pass
 * three forms to GrammarHelper.DeclineNoun, which picks one by the count, and lower-case the
 * result unless a capital is asked for.
 */
using Lanmerio.Common.LoyaltyProgram.Enums;
using System.Globalization;
using Lanmerio.Common.Helpers;

namespace Lanmerio.Common.LoyaltyProgram.Extensions;

public static class StringHelpers
{
    private static NumberFormatInfo _priceFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();

    private const string RubleSign = " ₽";

    public static string GetFormattedMoneyAmount(this decimal money, QualifiedLoyaltyOperationType operationType)
    {
        // The shared static format object is written on each call; it always receives the same
        // values.
        _priceFormat.NumberGroupSeparator = " ";
        _priceFormat.CurrencyDecimalSeparator = ",";
        _priceFormat.NumberDecimalSeparator = ",";
        _priceFormat.PercentDecimalSeparator = ",";

        string symbol = "";

        if (operationType == QualifiedLoyaltyOperationType.Purchase ||
            operationType == QualifiedLoyaltyOperationType.Order)
        {
            symbol = RubleSign;
        }

        // "#,0.00" keeps at least one integer digit and exactly two decimals. For example, 1234.5
        // with Purchase gives "1 234,50 ₽", and 0.5 with any other type gives "0,50".
        return money.ToString("#,0.00" ,_priceFormat) + symbol;
    }

    public static string GetLoyaltyPointsDeclined(int points, LoyaltyPointType PointType, bool capitalizedFirstLetter = false)
    {
        string prefix = string.Empty;

        if (PointType == LoyaltyPointType.Points)
        {
            prefix = GrammarHelper.DeclineNoun(points, new string[] { "Балл", "Балла", "Баллов" });
        }
        
        if (PointType == LoyaltyPointType.Stamps)
        {
            prefix = GrammarHelper.DeclineNoun(points, new string[] { "Марка", "Марки", "Марок" });
        }

        // For any other point type, prefix stays empty and is returned unchanged.
        if (!capitalizedFirstLetter && !string.IsNullOrEmpty(prefix))
        {
            return prefix.ToLower();
        }

        return prefix;
    }
    
    public static string GetLoyaltyPointsDeclinedAccusative(int points, LoyaltyPointType PointType, bool capitalizedFirstLetter = false)
    {
        string prefix = string.Empty;

        if (PointType == LoyaltyPointType.Points)
        {
            prefix = GrammarHelper.DeclineNoun(points, new string[] { "Балл", "Балла", "Баллов" });
        }
        
        if (PointType == LoyaltyPointType.Stamps)
        {
            // Only the singular stamp form differs from the nominative method; the points forms
            // are identical.
            prefix = GrammarHelper.DeclineNoun(points, new string[] { "Марку", "Марки", "Марок" });
        }

        if (!capitalizedFirstLetter && !string.IsNullOrEmpty(prefix))
        {
            return prefix.ToLower();
        }

        return prefix;
    }

    public static string GetLoyaltyPointsAvailableAdjectiveDeclined(int points, LoyaltyPointType PointType)
    {
        // Any type other than Points takes the feminine singular. The two plural-count forms are
        // shared by both types.
        return GrammarHelper.DeclineNoun(points, new string[] { PointType == LoyaltyPointType.Points ? "доступен" : "доступна", "доступны", "доступно" });
    }
}
