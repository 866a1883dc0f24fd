/*
 * Text helpers for products and cashback. Both GetPlainCategory overloads join category names with
 * "/" and return null when there are no categories. GetFormattedText builds a cashback label from
 * the amount plus a suffix chosen by calculation type, and returns an empty string for null input.
 */
using System.Text;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Helpers;

namespace Lanmerio.Common.Ecom.Extensions;
public static class ProductExtensions
{
    public static string GetPlainCategory(this ProductOffer offer)
    {
        var categoryCodes = offer.CategoryCodes;

        if (categoryCodes == null || categoryCodes.Count == 0)
        {
            return null;
        }

        var sb = new StringBuilder();
        foreach (var dto in categoryCodes)
        {
            sb.Append($"{dto.Name}/");
        }
        // Removes the trailing slash, which always exists here because the empty case returned
        // above. Names A and B give "A/B"; a null name leaves an empty segment.
        sb.Length--;

        return sb.ToString();
    }

    public static string GetPlainCategory(this Product offer)
    {
        var categoryCodes = offer.CategoryCodes;

        if (categoryCodes == null || categoryCodes.Count == 0)
        {
            return null;
        }

        var sb = new StringBuilder();
        foreach (var dto in categoryCodes)
        {
            sb.Append($"{dto.Name}/");
        }
        sb.Length--;

        return sb.ToString();
    }

    public static string GetFormattedText(Cashback cashbackInfo)
    {
        if (cashbackInfo == null)
        {
            return string.Empty;
        }

        var calculationType = GetCashbackCalculationType(cashbackInfo);

        return $"Кешбэк {cashbackInfo.Amount}{calculationType}";
    }

    /// <summary>
    /// Percent yields "%", Points yields a noun form that GrammarHelper picks for the amount, and
    /// any other type yields nothing.
    /// </summary>
    private static string GetCashbackCalculationType(Cashback cashbackInfo)
    {
        switch (cashbackInfo.CalculationType)
        {
            case CashbackCalculationType.Percent:
                return "%";

            case CashbackCalculationType.Points:
                return GrammarHelper.DeclineNoun(cashbackInfo.Amount, new[] { " балл", " балла", " баллов" });
            default:
                return string.Empty;
        }
    }
}
