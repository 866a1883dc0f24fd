using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Widget;
using AndroidX.Core.Content;
using Java.Lang;
using Lanmerio.Common.Common;

namespace Lanmerio.Android.Base;

/// <summary>
/// Text with clickable parts, and text with a highlighted part.
/// </summary>
public static class TextViewExtensions
{
    /// <summary>
    /// Shows the text with each highlight clickable: a tap runs the highlight's action. The links
    /// take the given colour, or the view's link colour.
    /// </summary>
    public static void AddLinkedText(this TextView textView, LinkedText linkedText, Color? linkColor = null, bool underline = false)
    {
        if (linkedText == null)
        {
            textView.Text = string.Empty;
            return;
        }

        var spannable = new SpannableString(linkedText.Text);
        var searchFrom = 0;
        for (var i = 0; i < linkedText.Highlights.Length; i++)
        {
            var highlight = linkedText.Highlights[i];
            if (string.IsNullOrEmpty(highlight))
            {
                continue;
            }

            var start = linkedText.Text.IndexOf(highlight, searchFrom, StringComparison.Ordinal);
            if (start < 0)
            {
                continue;
            }

            var end = start + highlight.Length;
            var action = linkedText.Actions[i];
            spannable.SetSpan(new CustomClickableSpan(_ => action?.Invoke()) { Underline = underline }, start, end, SpanTypes.ExclusiveExclusive);
            if (linkColor.HasValue)
            {
                spannable.SetSpan(new ForegroundColorSpan(linkColor.Value), start, end, SpanTypes.ExclusiveExclusive);
            }

            searchFrom = end;
        }

        textView.TextFormatted = spannable;
        textView.MovementMethod = ClickableMovementMethod.Instance;
    }

    /// <summary>
    /// Shows the HTML; a tap on one of its links hands the link's address to onLinkClicked
    /// instead of opening it. Disposing the result stops the links from reacting.
    /// </summary>
    public static ICollection<IDisposable> SetLinkedHtml(this TextView textView, string html, Action<string> onLinkClicked)
    {
        var spanned = Html.FromHtml(html ?? string.Empty, Html.FromHtmlModeLegacy);
        var spannable = new SpannableString(spanned);
        var clickableSpans = new List<ClickableSpan>();
        foreach (var span in spannable.GetSpans(0, spannable.Length(), Class.FromType(typeof(URLSpan))))
        {
            var urlSpan = (URLSpan)span;
            var start = spannable.GetSpanStart(urlSpan);
            var end = spannable.GetSpanEnd(urlSpan);
            var url = urlSpan.URL;
            spannable.RemoveSpan(urlSpan);
            var clickableSpan = new ClearClickableSpan(() => onLinkClicked?.Invoke(url));
            spannable.SetSpan(clickableSpan, start, end, SpanTypes.ExclusiveExclusive);
            clickableSpans.Add(clickableSpan);
        }

        textView.TextFormatted = spannable;
        textView.MovementMethod = ClickableMovementMethod.Instance;

        return new List<IDisposable>
        {
            Disposable.Create(() =>
            {
                foreach (var clickableSpan in clickableSpans)
                {
                    spannable.RemoveSpan(clickableSpan);
                }
            })
        };
    }

    /// <summary>
    /// Shows the text with the first occurrence of the query, in any case, in bold.
    /// </summary>
    public static void SetBoldSpan(this TextView textView, Context context, string text, string query)
    {
        text ??= string.Empty;
        var spannable = new SpannableString(text);
        var start = string.IsNullOrEmpty(query) ? -1 : text.IndexOf(query, StringComparison.OrdinalIgnoreCase);
        if (start >= 0)
        {
            spannable.SetSpan(new StyleSpan(TypefaceStyle.Bold), start, start + query.Length, SpanTypes.ExclusiveExclusive);
        }

        textView.TextFormatted = spannable;
    }

    /// <summary>
    /// Shows the text with the first occurrence of the part in the given colour resource.
    /// </summary>
    public static void SetColorSpan(this TextView textView, Context context, string text, string part, int colorId)
    {
        text ??= string.Empty;
        var start = string.IsNullOrEmpty(part) ? -1 : text.IndexOf(part, StringComparison.Ordinal);
        if (start < 0)
        {
            textView.Text = text;
            return;
        }

        textView.ChangeColorOfPartTextView(text, start, start + part.Length, colorId, context);
    }

    /// <summary>
    /// Shows the text with the characters from start up to end in the given colour resource.
    /// </summary>
    public static void ChangeColorOfPartTextView(this TextView textView, string text, int start, int end, int colorId)
    {
        textView.ChangeColorOfPartTextView(text, start, end, colorId, textView.Context);
    }

    private static void ChangeColorOfPartTextView(this TextView textView, string text, int start, int end, int colorId, Context context)
    {
        var spannable = new SpannableString(text);
        var color = new Color(ContextCompat.GetColor(context, colorId));
        spannable.SetSpan(new ForegroundColorSpan(color), start, end, SpanTypes.ExclusiveExclusive);
        textView.TextFormatted = spannable;
    }

    /// <summary>
    /// Lets long text scroll inside the view.
    /// </summary>
    public static void AddScrollBehaviour(this TextView textView, bool enabled)
    {
        textView.VerticalScrollBarEnabled = enabled;
        textView.MovementMethod = enabled ? new ScrollingMovementMethod() : null;
    }
}
