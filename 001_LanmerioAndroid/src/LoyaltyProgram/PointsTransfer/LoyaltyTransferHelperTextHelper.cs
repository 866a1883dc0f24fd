/*
 * Builds display text from AttributedText with each occurrence of each highlight phrase set in
 * bold. Null text, blank text or blank input give an empty SpannableString. On API 28 and later,
 * AllIndexesOf finds every non-overlapping ordinal match, and each match gets a bold TypefaceSpan.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Lanmerio.Common.Common;

namespace Lanmerio.Android.LoyaltyProgram.PointsTransfer;

public static class LoyaltyTransferHelperTextHelper
{
    public static Java.Lang.ICharSequence GetFormattedTextWithHighlight(AttributedText attributedText, string inputText)
    {
        if (string.IsNullOrWhiteSpace(attributedText?.Text) ||
            string.IsNullOrWhiteSpace(inputText))
        {
            return new SpannableString(string.Empty);
        }

        var spannableString = new SpannableStringBuilder(attributedText.Text);

        // A TypefaceSpan that takes a Typeface exists only from API 28.
        if (OperatingSystem.IsAndroidVersionAtLeast(28))
        {
            var defaultBold = Typeface.DefaultBold;

            foreach (var item in attributedText.Highlights)
            {
                var indexes = AllIndexesOf(attributedText.Text, item);
                var length = item.Length;

                foreach (var index in indexes)
                {
                    // ExclusiveExclusive keeps the bold from spreading to text inserted at either
                    // edge of the match.
                    spannableString.SetSpan(
                        new TypefaceSpan(defaultBold),
                        index,
                        index + length,
                        SpanTypes.ExclusiveExclusive);
                }
            }
        }
        else
        {
            spannableString.SetSpan(
                new SpannableString(attributedText.Text),
                0,
                attributedText.Text.Length - 1,
                SpanTypes.ExclusiveExclusive);
        }

        return SpannableString.ValueOf(spannableString)!;
    }

    /// <summary>
    /// Returns the start of every ordinal match. An empty value returns none, since a zero step
    /// would never move the search forward.
    /// </summary>
    private static int[] AllIndexesOf(string str, string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return new int[] { };
        }

        var indexes = new List<int>();

        // Each search resumes after the previous match, so matches never overlap. For example, "5
        // of 10 of" with "of" gives 2 and 8, and "aaaa" with "aa" gives 0 and 2.
        for (int index = 0; ; index += value.Length)
        {
            index = str.IndexOf(value, index, StringComparison.Ordinal);

            if (index == -1)
            {
                break;
            }

            indexes.Add(index);
        }

        return indexes.ToArray();
    }
}
